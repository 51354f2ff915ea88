using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Threading;
using cylerel;

namespace cylerel.Io.Metadata
{
  /// <summary>
  /// Builds one public runtime type per name in a single shared in-memory assembly; a name built
  /// once is reused on later calls, so its properties and description are fixed by the first call.
  /// </summary>
  public class CustomMetadataTypeBuilder
  {
    private static readonly object m_staticLock = new object();
    private static ModuleBuilder m_modBuilder;
    private static AssemblyBuilder m_asmBuilder;

    public class PropertySpecifier
    {
      private string               m_name;
      private AudioFileMetadataAttribute m_attribute;
      private Type                 m_propertyType;

      public PropertySpecifier(string name, AudioFileMetadataAttribute attribute, Type propertyType)
      {
        m_name         = name;
        m_attribute    = attribute;
        m_propertyType = propertyType;
      }

      public string Name { get { return m_name; } set { m_name = value; } }
      public AudioFileMetadataAttribute Attribute { get { return m_attribute; } set { m_attribute = value; } }
      public Type PropertyType { get { return m_propertyType; } set { m_propertyType = value; } }
    }

    public static object Create(string typeName, Type baseType, string typeDescription, List<PropertySpecifier> properties)
    {
      // One lock guards the shared builders and the define-then-create sequence, so two threads
      // cannot define the same type name twice.
      lock (m_staticLock)
      {
        Type dynamicType = null;

        if (m_modBuilder == null)
				{
          // We're going to create an in-memory assembly, module and type
					var name = new AssemblyName();
          name.Name = "TempAsm";

					AppDomain currentDomain = System.Threading.Thread.GetDomain();
					// Types emitted here are looked up by assembly name at runtime; this handler
					// hands back the dynamic assembly, which has no file on disk to load from.
					currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver);

          // Run access only: the assembly lives in memory and cannot be saved.
          m_asmBuilder = currentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
          m_modBuilder = m_asmBuilder.DefineDynamicModule(m_asmBuilder.GetName().Name, false);
        }
        else
        {
          // A previously created type is found by name and reused, skipping all building below.
          dynamicType = m_asmBuilder.GetType(typeName);
        }

        if (dynamicType == null)
        {
          TypeBuilder tb = Begin(typeName, baseType, typeDescription);

          // Resolve the base class constructor for the attribute parameters based on the type
          Type[] baseConst = null;
          object[] baseValues = null;

          // Attribute base classes are constructed with the type name as their string argument;
          // any other base type gets its parameterless constructor.
          if (baseType == typeof(AudioFileMetadataAttribute))
          {
            Type[] baseConstructorSig = { typeof(string) };
            baseConst = baseConstructorSig;

            object[] baseConstructorArgs = { typeName };
            baseValues = baseConstructorArgs;
          }

          // Else - other types don't require special defaults for their base class constructors, just use the standard, empty constructors

          AddDefaultConstructor(tb, typeName, baseType, baseConst, baseValues);

          // Add a property (with backing field) for each class member that is passed in
          foreach (PropertySpecifier prop in properties)
          {
            // Each property carries its own attribute, rebuilt from the attribute's runtime type
            // and constructor arguments; an attribute that has no constructor matching those
            // argument types fails here.
            AddProperty(tb, prop.Name, prop.PropertyType, null, PropertyAttributes.None, true,
              MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig, true,
              MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig,
              prop.Attribute.GetType(), prop.Attribute.GetConstructorParameters());
          }

          // Metadata format types get do-nothing LoadMetadata and SaveMetadata overrides plus a
          // getter-only Type override, so the base class contract is met.
          if (baseType == typeof(AudioFileMetadataFormat))
          {
            Type[] signature = { typeof(Stream) };
            AddMethod(tb, "LoadMetadata", MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual, typeof(void), signature);

            Type[] signature2 = { typeof(Stream), typeof(AudioFileInfo) };
            AddMethod(tb, "SaveMetadata", MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual, typeof(void), signature2);

            AddProperty(tb, "Type", typeof(AudioFileMetadataFormatType), typeof(AudioFileMetadataFormat), PropertyAttributes.None, true,
              MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig, false,
              MethodAttributes.Public, null, null);
          }

          // After CreateType the builder is sealed; every member must be defined before this line.
          dynamicType = tb.CreateType();
        }

        object newObject = Activator.CreateInstance(dynamicType);
        // The new instance is reset to its defaults every time, including when the type itself was
        // reused.
        AudioFileMetadataAttribute.SetObjectToDefault(newObject);

        return newObject;
      }
    }

    //====================================================================================
    // Called when "Resolve" event is fired
    //====================================================================================
    private static Assembly AssemblyResolver(object sender, ResolveEventArgs args)
    {
      // Only the dynamic assembly's full name is answered; null lets other resolvers try.
      if (args.Name == m_asmBuilder.FullName)
        return m_asmBuilder;
      else
        return null;
    }

    //====================================================================================
    // Begin Building
    //====================================================================================
    private static TypeBuilder Begin(string name, Type base_, string typeDescription)
    {
      TypeBuilder tb = m_modBuilder.DefineType(name, TypeAttributes.Public, base_);

      Type[] constructorParams = new Type[] { typeof(string), typeof(Type) };
      ConstructorInfo constructorInfo = typeof(AudioFileMetadataClassAttribute).GetConstructor(constructorParams);
      // The class attribute receives the description and the type being built.
      object[] ctorParams = new object[] { typeDescription, tb  };
      CustomAttributeBuilder customAttribute = new CustomAttributeBuilder(constructorInfo, ctorParams);
      tb.SetCustomAttribute(customAttribute);

      return tb;
    }

    //====================================================================================
    // Finish building
    //====================================================================================
    private static Type End(TypeBuilder tb)
    {
      Type returnValue = tb.CreateType();
      return returnValue;
    }

    //====================================================================================
    // Create an instance object from teh generated class
    //====================================================================================
    private static object Instantiate(Type dynamicType, List<PropertySpecifier> properties)
    {
      object newObject = Activator.CreateInstance(dynamicType);

      AudioFileMetadataAttribute.SetObjectToDefault(newObject);

      return newObject;
    }

    //====================================================================================
    private static void AddDefaultConstructor(TypeBuilder tb, string name, Type base_, Type[] baseConstructorSig, object[] baseConstructorArgs)
    {
      Type[] ctorParams = new Type[] { };
      // The constructor takes no arguments, matching the parameterless call to
      // Activator.CreateInstance in Create.
      ConstructorBuilder constructor = tb.DefineConstructor(
                                                            MethodAttributes.Family | MethodAttributes.SpecialName | MethodAttributes.RTSpecialName | MethodAttributes.FamANDAssem,
                                                            CallingConventions.Standard, ctorParams);

      // We need to resolve which constructor has to be called.
      // if we have a base type we caall its default constructor if we know the signature.
      // Failing that, we call the default ctor on object
      ConstructorInfo coni;

      if ((base_ != null) && (baseConstructorSig != null))
      {
        // The signature must match an accessible base constructor, otherwise the constructor call
        // is emitted with nothing to call.
        coni = base_.GetConstructor(baseConstructorSig);
      }
      else if (base_ != null)
      {
        Type[] baseConstructorParams = new Type[] { };
        coni = base_.GetConstructor(baseConstructorParams);
      }
      else
      {
        Type[] baseConstructorParams = new Type[] { };
        coni = typeof(object).GetConstructor(baseConstructorParams);
      }

      // Generate the IL for the code
      ILGenerator  ctorIL = constructor.GetILGenerator();
      ctorIL.Emit(OpCodes.Ldarg_0);

      // Only string arguments are loaded onto the stack, so the argument list must hold strings
      // matching the base signature in count and order.
      if (baseConstructorArgs != null)
      {
        for (int i = 0; i < baseConstructorArgs.Length; i++)
        {
          object arg = baseConstructorArgs[i];
          if (arg.GetType() == typeof(string))
            ctorIL.Emit(OpCodes.Ldstr, (string) arg);
        }
      }

      ctorIL.Emit(OpCodes.Call, coni);
      ctorIL.Emit(OpCodes.Ret);
    }

    //====================================================================================
    // Add a property that's immediately backed by a member variable. Also generate
    // the IL for the 'get' and optionally the 'set' methods
    //
    // The last two parameters define the custom attribute: The constructor and parameters.
    // For example, if the custom attribute has the declaration
    //   class CustomAttribute(string description) : Attribute
    // then the call to AddProperty() would be
    //
    // AddProperty(..., typeof(CustomAttribute), "This is the description");
    //
    //====================================================================================
    private static void AddProperty(TypeBuilder tb, string name, Type type, Type baseClass, PropertyAttributes propertyAttributes,
      [MarshalAs (UnmanagedType.U1)] bool addGet, MethodAttributes getAttributes,
      [MarshalAs (UnmanagedType.U1)] bool addSet, MethodAttributes setAttributes, Type customAttributeType, object[] customAttributeParams)
    {
      // Define a backing field for the class
      FieldBuilder fb = tb.DefineField("m_" + name, type, FieldAttributes.Private);

      // Define the property and assign it a CustomAttributes attribute
      Type[] parameterTypes = new Type[] { type };

      // The property is declared with one parameter of its own type.
      PropertyBuilder pb = tb.DefineProperty(name, propertyAttributes, type, parameterTypes);

      // Now define the custom attribute builder
      if (customAttributeParams != null)
      {
        // The attribute constructor is chosen from the exact runtime types of the arguments, so
        // each argument must be non-null and typed as the constructor declares it.
        int attrParamCount = customAttributeParams.Length;
        Type[] customAttributeTypeParams = new Type[attrParamCount];

        for (int i = 0; i < attrParamCount; i++)
        {
          object param = customAttributeParams[i];
          Type paramType = param.GetType();
          customAttributeTypeParams[i] = paramType;
        }

        ConstructorInfo attrCtor = customAttributeType.GetConstructor(customAttributeTypeParams);
        CustomAttributeBuilder builder = new CustomAttributeBuilder(attrCtor, customAttributeParams);
        pb.SetCustomAttribute(builder);
      }

      // if it's set to true, create a getter that returns FieldType m_Field;
      if (addGet == true)
      {
        MethodBuilder mbGet = tb.DefineMethod("get_" + name, getAttributes, type, Type.EmptyTypes);
        EmitGetter(mbGet, fb);
        pb.SetGetMethod(mbGet);

        // A virtual getter must override the base getter of the same property name, so baseClass
        // must be non-null and declare get_ followed by that name.
        if ((getAttributes & MethodAttributes.Virtual) != 0)
        {
          MethodInfo baseClassGetInfo = baseClass.GetMethod("get_" + name);
          tb.DefineMethodOverride(mbGet, baseClassGetInfo);
        }
      }

      // if set to true, create a setter void set_Field(FieldType Field)
      if (addSet == true)
      {
        Type[] args = new Type[1];
        args[0] = type;
        MethodBuilder mbSet = tb.DefineMethod("set_" + name, setAttributes, null, args);

        EmitSetter(mbSet, fb);
        pb.SetSetMethod(mbSet);
      }
    }

    //====================================================================================
    // Add an empty method that overrides the method of the same name in the base
    // metadata format class
    //====================================================================================
    private static void AddMethod(TypeBuilder tb, string name, MethodAttributes methodAttributes, Type returnType, Type[] argumentTypes)
    {
      // The name and argument types must match a method on AudioFileMetadataFormat, since the
      // override is bound to it below.
      MethodBuilder mb = tb.DefineMethod(name, methodAttributes, returnType, argumentTypes);
      
      ILGenerator m_ILGeneratorm_ILGenerator = mb.GetILGenerator();

      // Define any necessary local variables:
      if (returnType != typeof(void))
        m_ILGeneratorm_ILGenerator.DeclareLocal(returnType);

      // Create a simple method that does nothing
      m_ILGeneratorm_ILGenerator.Emit(OpCodes.Nop);

      // Define a return value if required
      if (returnType != typeof(void))
        m_ILGeneratorm_ILGenerator.Emit(OpCodes.Ldloc_0);

      m_ILGeneratorm_ILGenerator.Emit(OpCodes.Ret);

      // Lookup is by name alone; an overloaded base name would make this lookup throw.
      MethodInfo baseClassGetInfo = typeof(AudioFileMetadataFormat).GetMethod(name);
      tb.DefineMethodOverride(mb, baseClassGetInfo);
    }

    //====================================================================================
    // Spit out the code for a getter method
    //====================================================================================
    private static void EmitGetter(MethodBuilder methodBuilder, FieldBuilder fieldBuilder)
    {
      ILGenerator methodIL = methodBuilder.GetILGenerator();

      methodIL.Emit(OpCodes.Ldarg_0);              // Load 'this'
      methodIL.Emit(OpCodes.Ldfld,   fieldBuilder);// Load the value of the field onto the execution stack
      methodIL.Emit(OpCodes.Ret);                  // Return the items location on the execution stack as the return value
    }

    //====================================================================================
    // Spit out the code for a setter method
    //====================================================================================
    private static void EmitSetter(MethodBuilder methodBuilder, FieldBuilder fieldBuilder)
    {
      ILGenerator methodIL = methodBuilder.GetILGenerator();

      // Emit the IL that stores the value of
      // the method parameter into the field.
      methodIL.Emit(OpCodes.Ldarg_0);              // Load this
      // Argument 0 is this, so argument 1 is the value passed to the setter.
      methodIL.Emit(OpCodes.Ldarg_1);              // Load the first argument
      methodIL.Emit(OpCodes.Stfld, fieldBuilder);  // Set the value of the field
      methodIL.Emit(OpCodes.Ret);                  // Return
    }
  }
}
