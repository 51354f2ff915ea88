/*
 * Ties a UInt16 property to a named numeric constraint held in an
 * AudioFileMetadataNumericData<UInt16>. The constructor that runs decides the range style in Data,
 * and Validate and GetConstructorParameters pass straight through to it. SetToDefault writes its
 * default into the property of the object handed in, converting to the wrapper type when the
 * property needs one.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AudioFileMetadataUInt16Attribute : AudioFileMetadataAttribute
    {
        AudioFileMetadataNumericData<UInt16> data;

        public AudioFileMetadataUInt16Attribute(string name, UInt16 defaultValue, UInt16 minimum, UInt16 maximum, UInt16 quantizeStep)
            : base(name)
        {
            this.Data = new AudioFileMetadataNumericData<UInt16>(defaultValue, minimum, maximum, quantizeStep);
        }

        public AudioFileMetadataUInt16Attribute(string name, UInt16 defaultValue, UInt16[] discreetValues)
            : base(name)
        {
            // The array is stored without copying and becomes the full set Validate accepts. With
            // { 1, 2, 4 }, a UInt16 of 4 passes and 3 fails, and a null or empty array throws.
            this.Data = new AudioFileMetadataNumericData<UInt16>(defaultValue, discreetValues);
        }

        public AudioFileMetadataUInt16Attribute(string name, UInt16 defaultValue, UInt16 minimum, UInt16 maximum)
            : base (name)
        {
            this.Data = new AudioFileMetadataNumericData<UInt16>(defaultValue, minimum, maximum);
        }

        /// <summary>
        /// Returns the parameters matching the constructor that ran: the value list for discrete,
        /// the step for quantized, otherwise name, default, minimum and maximum.
        /// </summary>
        public override object[] GetConstructorParameters()
        {
            return this.Data.GetConstructorParameters(this.Name);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Validate(object value) { return this.Data.Validate(value); }

        protected override void SetToDefault(object value, PropertyInfo propertyInfo)
        {
            // Compares against the closed wrapper type exactly, so a property of any other type
            // takes the boxed default unchanged.
            if (propertyInfo.PropertyType == typeof(AudioFileMetadataValue<UInt16>))
            {
                AudioFileMetadataValue<UInt16> v = (AudioFileMetadataValue<UInt16>)this.Data.Default;
                propertyInfo.SetValue(value, v, null);
            }
            else
            {
                propertyInfo.SetValue(value, this.Data.Default, null);
            }
        }

        public AudioFileMetadataNumericData<UInt16> Data { get { return data; } set { this.data = value; } }
    }
}
