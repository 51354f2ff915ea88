/*
 * Ties an Int32 property to a named numeric constraint held in an
 * AudioFileMetadataNumericData<Int32>. Choosing a constructor fixes the range style inside Data,
 * after which Validate and GetConstructorParameters just forward to it. SetToDefault places the
 * Data default on a property of a given object via reflection, wrapping it when the property uses
 * AudioFileMetadataValue<Int32>.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AudioFileMetadataInt32Attribute : AudioFileMetadataAttribute
    {
        AudioFileMetadataNumericData<Int32> data;

        public AudioFileMetadataInt32Attribute(string name, Int32 defaultValue, Int32 minimum, Int32 maximum, Int32 quantizeStep)
            : base(name)
        {
            this.Data = new AudioFileMetadataNumericData<Int32>(defaultValue, minimum, maximum, quantizeStep);
        }

        public AudioFileMetadataInt32Attribute(string name, Int32 defaultValue, Int32[] discreetValues)
            : base(name)
        {
            this.Data = new AudioFileMetadataNumericData<Int32>(defaultValue, discreetValues);
        }

        public AudioFileMetadataInt32Attribute(string name, Int32 defaultValue, Int32 minimum, Int32 maximum)
            : base (name)
        {
            this.Data = new AudioFileMetadataNumericData<Int32>(defaultValue, minimum, maximum);
        }

        /// <summary>
        /// Returns the parameters matching the constructor that ran: the value list for discrete,
        /// the step for quantized, otherwise name, default, minimum and maximum.
        /// </summary>
        public override object[] GetConstructorParameters()
        {
            // The result holds three elements for the discrete form, five for quantized and four
            // for continuous, each in the parameter order of the matching constructor here.
            return this.Data.GetConstructorParameters(this.Name);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Validate(object value) { return this.Data.Validate(value); }

        protected override void SetToDefault(object value, PropertyInfo propertyInfo)
        {
            if (propertyInfo.PropertyType == typeof(AudioFileMetadataValue<Int32>))
            {
                // The explicit cast runs the implicit Int32-to-wrapper operator, so the stored
                // default carries State IsSet rather than the struct's default state.
                AudioFileMetadataValue<Int32> v = (AudioFileMetadataValue<Int32>)this.Data.Default;
                propertyInfo.SetValue(value, v, null);
            }
            else
            {
                propertyInfo.SetValue(value, this.Data.Default, null);
            }
        }

        public AudioFileMetadataNumericData<Int32> Data { get { return data; } set { this.data = value; } }
    }
}
