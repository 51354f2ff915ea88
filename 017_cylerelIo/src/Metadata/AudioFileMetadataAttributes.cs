/*
 * Describes each metadata field of an audio file through attributes on its properties: a default,
 * a permitted range or set of values, and a check for a candidate value. Each attribute stores its
 * limits when it is built. Validate tests a value that may be plain or wrapped in
 * AudioFileMetadataValue<T>. SetToDefault writes the default into a property through reflection,
 * and GetConstructorParameters returns the arguments that rebuild the same attribute. The numeric
 * kinds hand their work to AudioFileMetadataNumericData<T>, while the class kind walks a nested
 * object's properties and asks each one's metadata attribute to validate it, so checks recurse
 * through nested classes.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
	//Attribute parameters are limited to following types:
	//  Simple types - bool, byte, char, short, int, long, float, double, string.
	//  Enums.
	//  Type references.
	//  One-dimensional arrays of any of the types above.
	//Reference: Context and Anatomy of Custom Attributes - https://docs.microsoft.com/en-us/dotnet/framework/reflection-and-codedom/context-and-anatomy-of-custom-attributes

	#region Metadata Interface Attributes

	//////Declarative attributes
	[AttributeUsage(AttributeTargets.Property)]
	public class AudioFileMetadataUInt64Attribute : AudioFileMetadataAttribute
	{
		/// <summary>
		/// Holds the default together with the range or discrete set; Validate, SetToDefault and
		/// GetConstructorParameters all read it, and every constructor sets it.
		/// </summary>
		private AudioFileMetadataNumericData<ulong> data;

		/// <summary>
		/// The three constructors differ only in which AudioFileMetadataNumericData constructor
		/// they call; the discrete set is an array because attribute arguments allow only
		/// one-dimensional arrays.
		/// </summary>
		public AudioFileMetadataUInt64Attribute(
			string name,
			ulong defaultValue,
			ulong minimum,
			ulong maximum,
			ulong quantizeStep
		) : base(name) {
			Data = new AudioFileMetadataNumericData<ulong>(defaultValue, minimum, maximum, quantizeStep); 
		} //Continuous range of approved numeric values; quantized by step

		public AudioFileMetadataUInt64Attribute(
			string name,
			ulong defaultValue,
			ulong[] discreetValues
		) : base(name) {
			Data = new AudioFileMetadataNumericData<ulong>(defaultValue, discreetValues); 
		} //Mandates a set of approved numeric values

		public AudioFileMetadataUInt64Attribute(
			string name,
			ulong defaultValue,
			ulong minimum,
			ulong maximum
		) : base(name) {
			Data = new AudioFileMetadataNumericData<ulong>(defaultValue, minimum, maximum); 
		} //Continuous range of approved numeric values

		public override object[] GetConstructorParameters() {
			// Name is passed in so the data object can return the whole argument list, name first,
			// for rebuilding this attribute.
			return this.Data.GetConstructorParameters(this.Name);
		}

		/// <summary>
		/// Marshals the bool result as a single byte when the method is reached through interop.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public override bool Validate(object value) {
			return Data.Validate(value);
		}

		protected override void SetToDefault(object value, PropertyInfo propertyInfo) {
			// A property typed AudioFileMetadataValue<ulong> receives Data.Default through the
			// explicit cast; a plain property receives Data.Default as it is.
			if(propertyInfo.PropertyType == typeof(AudioFileMetadataValue<ulong>)) { //Generic type
				AudioFileMetadataValue<ulong> t = (AudioFileMetadataValue<ulong>)Data.Default;
				propertyInfo.SetValue(value, t, null);
			}
			else { //Normal type
				propertyInfo.SetValue(value, Data.Default, null);
			}
		}

		public AudioFileMetadataNumericData<ulong> Data {
			get { return data; }
			set { data = value; }
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class AudioFileMetadataSingleAttribute : AudioFileMetadataAttribute
	{
		private AudioFileMetadataNumericData<float> data;

		/// <summary>
		/// Same pattern as the UInt64 attribute, with float for the default, bounds, step and
		/// discrete values.
		/// </summary>
		public AudioFileMetadataSingleAttribute(
			string name,
			float defaultValue,
			float minimum,
			float maximum,
			float quantizeStep
		) : base(name) {
			Data = new AudioFileMetadataNumericData<float>(defaultValue, minimum, maximum, quantizeStep); 
		} //Continuous range of approved numeric values; quantized by step

		public AudioFileMetadataSingleAttribute(
			string name,
			float defaultValue,
			float[] discreetValues
		) : base(name) {
			Data = new AudioFileMetadataNumericData<float>(defaultValue, discreetValues); 
		} //Mandates a set of approved numeric values

		public AudioFileMetadataSingleAttribute(
			string name,
			float defaultValue,
			float minimum,
			float maximum
		) : base(name) {
			Data = new AudioFileMetadataNumericData<float>(defaultValue, minimum, maximum); 
		} //Continuous range of approved numeric values

		public override object[] GetConstructorParameters() {
			return this.Data.GetConstructorParameters(this.Name);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public override bool Validate(object value) {
			return Data.Validate(value);
		}

		protected override void SetToDefault(object value, PropertyInfo propertyInfo) {
			// The wrapped property gets the default cast to AudioFileMetadataValue<float>; a plain
			// float property gets it directly.
			if(propertyInfo.PropertyType == typeof(AudioFileMetadataValue<float>)) { //Generic type
				AudioFileMetadataValue<float> t = (AudioFileMetadataValue<float>)Data.Default;
				propertyInfo.SetValue(value, t, null);
			}
			else { //Normal type
				propertyInfo.SetValue(value, Data.Default, null);
			}
		}

		public AudioFileMetadataNumericData<float> Data {
			get { return data; }
			set { data = value; }
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class AudioFileMetadataStringAttribute : AudioFileMetadataAttribute
	{
		private string defaultText;
		private StringEncoding encoding;
		private string regEx;
		private string helper;
		
		/// <summary>
		/// All four settings are stored exactly as given; ValidateString treats an empty pattern as
		/// no pattern.
		/// </summary>
		public AudioFileMetadataStringAttribute(
			string name,
			string defaultValue,
			StringEncoding permittedEncoding,
			string constrainingRegEx,
			string helperText
		) : base(name) {
			Default = defaultValue;
			PermittedEncoding = permittedEncoding;
			ConstrainingRegEx = constrainingRegEx;
			HelperText = helperText;
		}

		public override object[] GetConstructorParameters() {

			// The order matches the constructor's parameters, so this array can be passed straight
			// back to it.
			return new object[] {
				Name,
				Default,
				PermittedEncoding,
				ConstrainingRegEx,
				HelperText
			};
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public override bool Validate(object value) {

			// GetType is called on value, so value must not be null. A plain string goes straight
			// to ValidateString; a wrapped string is checked only when it is set. Any other type,
			// including an AudioFileMetadataValue of another type argument, returns false.
			if(value.GetType() == typeof(string)) {
				string s = (string)value;
				return ValidateString(s);
			}
			else if(value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(AudioFileMetadataValue<>) && value.GetType().GetGenericArguments()[0] == typeof(string)) {
				AudioFileMetadataValue<string> t = (AudioFileMetadataValue<string>)value;
				// An unset wrapped value passes without any text being checked.
				if((PropertySetState)t == PropertySetState.IsNotSet) {
					return true;
				}
				string s = (string)t;
				return ValidateString(s);
			}

			return false;
		}

		protected override void SetToDefault(object value, PropertyInfo propertyInfo) {
			// MakeGenericType builds the same closed type as
			// typeof(AudioFileMetadataValue<string>).
			if(propertyInfo.PropertyType == typeof(AudioFileMetadataValue<>).MakeGenericType( new Type[]{typeof(string)} )) { //Generic type
				AudioFileMetadataValue<string> t = (AudioFileMetadataValue<string>)Default;
				propertyInfo.SetValue(value, t, null);
			}

			else { //Normal type
				propertyInfo.SetValue(value, Default, null);
			}
		}

		private bool ValidateString(string value) {
			// The empty string is accepted before the pattern and encoding checks, so it passes
			// even when the pattern would reject it.
			if(value == "") {
				return true;
			}
			// Regex.IsMatch finds a match anywhere in the text unless the pattern is anchored; for
			// example, the pattern "[0-9]" accepts "a1b".
			if(ConstrainingRegEx != "" && !System.Text.RegularExpressions.Regex.IsMatch(value, ConstrainingRegEx)) {
				return false;
			}
			// Under Ascii each character code must be 255 or less: "é" (233) passes, while "€"
			// (8364) returns false.
			if(PermittedEncoding == StringEncoding.Ascii) {
				for(int i = 0; i < value.Length; i++) {
					if(value[i] > 255) {
						return false;
					}
				}
			}
			return true;
		}

		public string Default {
			get { return defaultText; }
			set { defaultText = value; }
		}
		public StringEncoding PermittedEncoding {
			get { return encoding; }
			set { encoding = value; }
		}
		public string ConstrainingRegEx {
			get { return regEx; }
			set { regEx = value; }
		}
		public string HelperText {
			get { return helper; }
			set { helper = value; }
		}
	}

	/// <summary>
	/// Pairs an enum member's name with its integer value; the enum attribute uses it for its
	/// default, its first and last members and its full member list.
	/// </summary>
	public class AudioFileMetadataEnumItem
	{
		private string itemString;
		private int itemNumber;
		
		public AudioFileMetadataEnumItem(
			string stringValue,
			int numericValue
		) {
			itemString = stringValue;
			itemNumber = numericValue;
		}

		public override string ToString() {
			int i = NumericValue;
			string s = StringValue;
			// For example, name "Mono" with value 1 gives "String: Mono; Value: 1".
			return "String: " + s + "; Value: " + i; ;
		}

		public string StringValue {
			get { return itemString; }
			set { itemString = value; }
		}
		public int NumericValue {
			get { return itemNumber; }
			set { itemNumber = value; }
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class AudioFileMetadataEnumAttribute : AudioFileMetadataAttribute
	{
		private AudioFileMetadataEnumItem defaultItem;
		private AudioFileMetadataEnumItem minimumItem;
		private AudioFileMetadataEnumItem maximumItem;
		private AudioFileMetadataEnumItem[] items;
		private Type enumerationType;

		/// <summary>
		/// Builds one item per enum member, following the shared order of Enum.GetNames and
		/// Enum.GetValues. Minimum is the first item and Maximum the last. Default is the last
		/// member whose value equals defaultValue, or the first member if none matches. For
		/// example, with A=0, B=1, C=2 and defaultValue 5, Default and Minimum are A and Maximum is
		/// C. With one member the i == 0 branch runs, so Maximum stays null.
		/// </summary>
		public AudioFileMetadataEnumAttribute(
			string name,
			Type enumType,
			int defaultValue
		) : base(name) {
			EnumType = enumType;
			string[] stringArray = Enum.GetNames(enumType);
			// The cast to int[] needs the enum's underlying type to be int.
			int[] intArray = (int[])Enum.GetValues(enumType);
			DiscreetValues = new AudioFileMetadataEnumItem[stringArray.Length];
			for(int i = 0; i < stringArray.Length; i++) {
				DiscreetValues[i] = new AudioFileMetadataEnumItem(stringArray[i], intArray[i]);
				
				if(i == 0) {
					Minimum = DiscreetValues[0];
				}
				else if(i == stringArray.Length - 1) {
					Maximum = DiscreetValues[i];
				}
				if(intArray[i] == defaultValue) {
					Default = DiscreetValues[i];
				}
			}
			if(Default == null && DiscreetValues.Length > 0) {
				Default = DiscreetValues[0];
			}
		}

		/// <summary>
		/// Same as the int constructor, except the default is matched by member name with
		/// case-sensitive string equality.
		/// </summary>
		public AudioFileMetadataEnumAttribute(
			string name,
			Type enumType,
			string defaultValue
		) : base(name) {
			EnumType = enumType;
			string[] stringArray = Enum.GetNames(enumType);
			int[] intArray = (int[])Enum.GetValues(enumType);
			DiscreetValues = new AudioFileMetadataEnumItem[stringArray.Length];
			for(int i = 0; i < stringArray.Length; i++) {
				DiscreetValues[i] = new AudioFileMetadataEnumItem(stringArray[i], intArray[i]);
				
				if(i == 0) {
					Minimum = DiscreetValues[0];
				}
				else if(i == stringArray.Length - 1) {
					Maximum = DiscreetValues[i];
				}
				if(stringArray[i] == defaultValue) {
					Default = DiscreetValues[i];
				}
			}
			if(Default == null && DiscreetValues.Length > 0) {
				Default = DiscreetValues[0];
			}
		}

		public override object[] GetConstructorParameters() {

			// Returns the default's name, so a rebuild takes the string constructor even when this
			// attribute was built with the int one.
			return new object[] {
				Name,
				EnumType,
				Default.StringValue
			};
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public override bool Validate(object value) {
			return true;
		}

		protected override void SetToDefault(object value, PropertyInfo propertyInfo) {
			// Enum.Parse turns the stored name back into a value of EnumType, so the property must
			// be of that enum type.
			propertyInfo.SetValue(value, Enum.Parse(EnumType, Default.StringValue), null);
		}

		public AudioFileMetadataEnumItem Default {
			get { return defaultItem; }
			set { defaultItem = value; }
		}
		public AudioFileMetadataEnumItem Minimum {
			get { return minimumItem; }
			set { minimumItem = value; }
		}
		public AudioFileMetadataEnumItem Maximum {
			get { return maximumItem; }
			set { maximumItem = value; }
		}
		public AudioFileMetadataEnumItem[] DiscreetValues {
			get { return items; }
			set { items = value; }
		}
		public Type EnumType {
			get { return enumerationType; }
			set { enumerationType = value; }
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class AudioFileMetadataArrayAttribute : AudioFileMetadataAttribute
	{
		private int lengthDefault;
		private int lengthMinimum;
		private int lengthMaximum;
		private Type elementType;

		/// <summary>
		/// ArrayType is the element type; the property itself is either an array of it or an
		/// AudioFileMetadataValue wrapping that array.
		/// </summary>
		public AudioFileMetadataArrayAttribute(
			string name,
			Type arrayType,
			int defaultLength,
			int minimumLength,
			int maximumLength
		) : base(name) {
			if(DefaultLength >= MinimumLength && DefaultLength <= MaximumLength) {
				ArrayType = arrayType;
				DefaultLength = defaultLength;
				MinimumLength = minimumLength;
				MaximumLength = maximumLength;
			}
			else {
				throw new System.ArgumentException("AudioFileMetadataArrayAttribute - DefaultLength must be between MinimumLength and MaximumLength");
			}
		}

		public override object[] GetConstructorParameters() {

			return new object[] {
				Name,
				ArrayType,
				DefaultLength,
				MinimumLength,
				MaximumLength
			};
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public override bool Validate(object value) {

			int itemCount = 0;
			
			IEnumerable collective;
			// MakeArrayType turns the element type into the array type, e.g. int into int[]. Only
			// that exact array type or its wrapper is accepted; anything else returns false.
			Type arrayType = ArrayType.MakeArrayType();
			if(value.GetType() == typeof(AudioFileMetadataValue<>).MakeGenericType( new Type[]{arrayType} )) { //Generic type
				// The wrapper's Value is read through reflection because its closed type is known
				// only at run time.
				collective = (IEnumerable)value.GetType().GetProperty("Value").GetValue(value, null);
			}
			else if(value.GetType() == arrayType) { //Normal type
				collective = (IEnumerable)value;
			}
			else {
				return false;
			}
			
			// Every item is counted; an item that is itself a metadata attribute must also pass
			// its own Validate.
			foreach(object item in collective) {
				itemCount++;
				if(item.GetType().IsSubclassOf(typeof(AudioFileMetadataAttribute))) {
					if(!((AudioFileMetadataAttribute)item).Validate(item)) {
						return false;
					}
				}
			}
			
			// The bounds are inclusive: with MinimumLength 1 and MaximumLength 4, arrays of 1 to 4
			// items pass, while 0 or 5 items fail.
			if(itemCount >= MinimumLength && itemCount <= MaximumLength) {
				return true;
			}
			return false;
		}

		protected override void SetToDefault(object value, PropertyInfo propertyInfo) {
			
			Type arrayType = ArrayType.MakeArrayType();
			if(propertyInfo.PropertyType == typeof(AudioFileMetadataValue<>).MakeGenericType( new Type[]{arrayType} )) { //Generic type
				// Creates an array of DefaultLength elements, each set to the element type's
				// default value, then wraps it through the (value, state) constructor marked
				// IsSet.
				object arrayInstance = Activator.CreateInstance(arrayType, new object[]{DefaultLength});
				object valueInstance = Activator.CreateInstance(typeof(AudioFileMetadataValue<>).MakeGenericType( new Type[]{arrayType} ), new object[]{arrayInstance, PropertySetState.IsSet});
				propertyInfo.SetValue(value, valueInstance, null);
			}
			else { //Normal type
				propertyInfo.SetValue(value, Activator.CreateInstance(arrayType, new object[]{DefaultLength}), null);
			}
		}

		public int DefaultLength {
			get { return lengthDefault; }
			set { lengthDefault = value; }
		}
		public int MinimumLength {
			get { return lengthMinimum; }
			set { lengthMinimum = value; }
		}
		public int MaximumLength {
			get { return lengthMaximum; }
			set { lengthMaximum = value; }
		}
		public Type ArrayType {
			get { return elementType; }
			set { elementType = value; }
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class AudioFileMetadataListAttribute : AudioFileMetadataAttribute
	{
		private int sizeMinimum;
		private int sizeMaximum;
		private string key;
		private string[] unique;
		private Type itemType;

		/// <summary>
		/// A null uniqueProperties becomes an empty array, so UniqueProperties is not null right
		/// after construction.
		/// </summary>
		public AudioFileMetadataListAttribute(
			string name,
			Type listType,
			int minimumSize,
			int maximumSize,
			string keyProperty,
			string[] uniqueProperties
		) : base(name) {
			ListType = listType;
			MinimumSize = minimumSize;
			MaximumSize = maximumSize;
			KeyProperty = keyProperty;
			if(uniqueProperties != null) {
				UniqueProperties = uniqueProperties;
			}
			else {
				UniqueProperties = new string[]{};
			}
		}

		public override object[] GetConstructorParameters() {

			return new object[] {
				Name,
				ListType,
				MinimumSize,
				MaximumSize,
				KeyProperty,
				UniqueProperties
			};
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public override bool Validate(object value) {

			int itemCount = 0;
			
			IEnumerable collective;
			// ListType is the item type; the accepted values are exactly List<ListType> or
			// AudioFileMetadataValue wrapping that list.
			Type listType = typeof(System.Collections.Generic.List<>).MakeGenericType( new Type[]{ListType} );
			Type listValueType = typeof(AudioFileMetadataValue<>).MakeGenericType( new Type[]{listType} );
			if(value.GetType() == listValueType) { //Generic type
				collective = (IEnumerable)listValueType.GetProperty("Value").GetValue(value, null);
			}
			else if(value.GetType() == listType) { //Normal type
				collective = (IEnumerable)value;
			}
			else {
				return false;
			}
			
			foreach(object item in collective) {
				itemCount++;
				if(item.GetType().IsSubclassOf(typeof(AudioFileMetadataAttribute))) {
					if(!((AudioFileMetadataAttribute)item).Validate(item)) {
						return false;
					}
				}
			}
			
			// Inclusive size bounds, counted the same way as for arrays.
			if(itemCount >= MinimumSize && itemCount <= MaximumSize) {
				return true;
			}
			return false;
		}

		protected override void SetToDefault(object value, PropertyInfo propertyInfo) {
			Type listType = typeof(System.Collections.Generic.List<>).MakeGenericType( new Type[]{ListType} );
			Type listValueType = typeof(AudioFileMetadataValue<>).MakeGenericType( new Type[]{listType} );
			if(propertyInfo.PropertyType == listValueType) { //Generic type
				// A wrapped property gets a new empty list marked IsSet. A plain property is built
				// through its own parameterless constructor; GetConstructor returns null when
				// there is none, so the Invoke call then fails.
				object listInstance = Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType( new Type[]{ListType} ));
				object valueInstance = Activator.CreateInstance(listValueType, new object[]{listInstance, PropertySetState.IsSet});
				propertyInfo.SetValue(value, valueInstance, null);
			}
			else { //Normal type
				propertyInfo.SetValue(value, propertyInfo.PropertyType.GetConstructor(Type.EmptyTypes).Invoke(new object[]{}), null);
			}
		}

		public int MinimumSize {
			get { return sizeMinimum; }
			set { sizeMinimum = value; }
		}
		public int MaximumSize {
			get { return sizeMaximum; }
			set { sizeMaximum = value; }
		}
		public string KeyProperty {
			get { return key; }
			set { key = value; }
		}
		public string[] UniqueProperties {
			get { return unique; }
			set { unique = value; }
		}
		public Type ListType {
			get { return itemType; }
			set { itemType = value; }
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
	public class AudioFileMetadataClassAttribute : AudioFileMetadataAttribute
	{
		private Type targetType;

		/// <summary>
		/// Accepted on classes as well as properties; this constructor stores the given type in
		/// ClassType.
		/// </summary>
		public AudioFileMetadataClassAttribute(string name, Type classType) : base(name) {
			ClassType = classType;
		}

		/// <summary>
		/// ClassType is null with this constructor.
		/// </summary>
		public AudioFileMetadataClassAttribute(string name) : base(name) {
			ClassType = null;
		}

		public override object[] GetConstructorParameters() {

			return new object[] {
				Name,
				ClassType
			};
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public override bool Validate(object value) {
			// For each public property, only the first attribute deriving from
			// AudioFileMetadataAttribute is used (the break), and it receives the property's
			// current value. Properties with no such attribute are skipped. A nested class
			// property therefore recurses through this same method.
			foreach(PropertyInfo propertyInfo in value.GetType().GetProperties()) {
				object[] attributeArray = propertyInfo.GetCustomAttributes(false);
				for(int j = 0; j < attributeArray.Length; j++) {
					object jInstance = attributeArray[j];
					if(jInstance.GetType().IsSubclassOf(typeof(AudioFileMetadataAttribute))) {
						if(!((AudioFileMetadataAttribute)jInstance).Validate(propertyInfo.GetValue(value, null))) {
							return false;
						}
						break;
					}
				}

			}
			return true;
		}

		protected override void SetToDefault(object value, PropertyInfo propertyInfo) {

			// The nested object is built with its parameterless constructor and filled with
			// defaults through SetObjectToDefault before being assigned, so the property receives
			// an object that is already filled.
			object classInstance = propertyInfo.PropertyType.GetConstructor(Type.EmptyTypes).Invoke(new object[]{});
			SetObjectToDefault(classInstance);
			propertyInfo.SetValue(value, classInstance, null);
		}

		public Type ClassType {
			get { return targetType; }
			set { targetType = value; }
		}
	}

	#endregion //Metadata Interface Attributes
}
