/*
 * Base attribute for metadata properties that gives a property a name and leaves validation,
 * constructor parameters and default values to subclasses. SetObjectToDefault uses reflection to
 * reset an object's annotated properties through those subclass hooks.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class AudioFileMetadataAttribute : Attribute
    {
        public AudioFileMetadataAttribute(string name)
        {
            this.Name = name;
        }

        public abstract object[] GetConstructorParameters();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Validate(object value);
        /// <summary>
        /// Does nothing for null. For each public property of the object's runtime type, only
        /// attributes declared directly on it are checked (inherit is false), and the first one
        /// deriving from this class resets the property; the break skips any later ones, and
        /// properties without such an attribute are left unchanged.
        /// </summary>
        public static void SetObjectToDefault(object obj)
        {
            if (obj != null)
            {
                PropertyInfo[] properties = obj.GetType().GetProperties();
                for (int index = 0; index < properties.Length; index++)
                {
                    PropertyInfo info = properties[index];
                    object[] customAttributes = info.GetCustomAttributes(false);
                    for (int attributeIndex = 0; attributeIndex < customAttributes.Length; attributeIndex++)
                    {
                        object attribute = customAttributes[attributeIndex];
                        if (typeof(AudioFileMetadataAttribute).IsAssignableFrom(attribute.GetType()))
                        {
                            ((AudioFileMetadataAttribute) attribute).SetToDefault(obj, info);
                            break;
                        }
                    }
                }
            }
        }
        protected abstract void SetToDefault(object obj, PropertyInfo property);

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        private string name;
    }
}
