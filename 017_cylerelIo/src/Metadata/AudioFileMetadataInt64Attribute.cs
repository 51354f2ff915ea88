/*
 * Ties an Int64 property to a named numeric constraint held in an
 * AudioFileMetadataNumericData<Int64>. The constructor picked by the attribute usage sets the
 * range style of Data. Validate, GetConstructorParameters and SetToDefault all go through that
 * single object, and SetToDefault writes its default onto the target's property with reflection.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AudioFileMetadataInt64Attribute : AudioFileMetadataAttribute
    {
        AudioFileMetadataNumericData<Int64> data;

        public AudioFileMetadataInt64Attribute(string name, Int64 defaultValue, Int64 minimum, Int64 maximum, Int64 quantizeStep)
            : base(name)
        {
            this.Data = new AudioFileMetadataNumericData<Int64>(defaultValue, minimum, maximum, quantizeStep);
        }

        public AudioFileMetadataInt64Attribute(string name, Int64 defaultValue, Int64[] discreetValues)
            : base(name)
        {
            this.Data = new AudioFileMetadataNumericData<Int64>(defaultValue, discreetValues);
        }

        public AudioFileMetadataInt64Attribute(string name, Int64 defaultValue, Int64 minimum, Int64 maximum)
            : base (name)
        {
            // This is the continuous style, and Validate does not compare values against this
            // minimum and maximum, so any Int64 passes it.
            this.Data = new AudioFileMetadataNumericData<Int64>(defaultValue, minimum, maximum);
        }

        /// <summary>
        /// Returns the parameters matching the constructor that ran: the value list for discrete,
        /// the step for quantized, otherwise name, default, minimum and maximum.
        /// </summary>
        public override object[] GetConstructorParameters()
        {
            return this.Data.GetConstructorParameters(this.Name);
        }

        /// <summary>
        /// Passes only an Int64 or an AudioFileMetadataValue&lt;Int64&gt;, matched by exact type. A
        /// boxed Int32 such as 5 returns false, and an unset wrapper returns true without a range
        /// check.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Validate(object value) { return this.Data.Validate(value); }

        protected override void SetToDefault(object value, PropertyInfo propertyInfo)
        {
            if (propertyInfo.PropertyType == typeof(AudioFileMetadataValue<Int64>))
            {
                AudioFileMetadataValue<Int64> v = (AudioFileMetadataValue<Int64>)this.Data.Default;
                propertyInfo.SetValue(value, v, null);
            }
            else
            {
                propertyInfo.SetValue(value, this.Data.Default, null);
            }
        }

        public AudioFileMetadataNumericData<Int64> Data { get { return data; } set { this.data = value; } }
    }
}
