/*
 * Ties a byte property to a named numeric constraint held in an
 * AudioFileMetadataNumericData<byte>. Each constructor fixes the range style (quantized, discrete
 * or continuous) of that Data object. Validate and GetConstructorParameters only forward to it,
 * and SetToDefault copies its default onto a property of a target object through reflection.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AudioFileMetadataByteAttribute : AudioFileMetadataAttribute
    {
        AudioFileMetadataNumericData<byte> data;

        public AudioFileMetadataByteAttribute(string name, byte defaultValue, byte minimum, byte maximum, byte quantizeStep)
            : base(name)
        {
            this.Data = new AudioFileMetadataNumericData<byte>(defaultValue, minimum, maximum, quantizeStep);
        }

        public AudioFileMetadataByteAttribute(string name, byte defaultValue, byte[] discreetValues)
            : base(name)
        {
            // A null or empty list throws ArgumentNullException inside the data constructor, and
            // the default is not required to be one of the listed values.
            this.Data = new AudioFileMetadataNumericData<byte>(defaultValue, discreetValues);
        }

        public AudioFileMetadataByteAttribute(string name, byte defaultValue, byte minimum, byte maximum)
            : base (name)
        {
            this.Data = new AudioFileMetadataNumericData<byte>(defaultValue, minimum, maximum);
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
            // Reflection applies no user-defined conversions, so for a wrapper-typed property the
            // byte default is first converted by the wrapper's implicit operator, which marks it
            // IsSet.
            if (propertyInfo.PropertyType == typeof(AudioFileMetadataValue<byte>))
            {
                AudioFileMetadataValue<byte> v = (AudioFileMetadataValue<byte>)this.Data.Default;
                propertyInfo.SetValue(value, v, null);
            }
            else
            {
                propertyInfo.SetValue(value, this.Data.Default, null);
            }
        }

        public AudioFileMetadataNumericData<byte> Data { get { return data; } set { this.data = value; } }
    }
}
