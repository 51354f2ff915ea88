/*
 * Holds the default and allowed values of one numeric metadata property and checks candidate
 * values against them. Each constructor fixes a RangeStyle: continuous (minimum, maximum),
 * discrete (a non-empty value list) or quantized (minimum, maximum, step). That style decides
 * which parameters GetConstructorParameters returns and whether Validate consults the value list.
 * Only the discrete style restricts values beyond their type.
 */
using System;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
    public class AudioFileMetadataNumericData<T>
    {
        T defaultValue;
        T minimum;
        T maximum;

        /// <summary>
        /// Set only by the constructors here, but the public setter can change it later, which
        /// switches both Validate and GetConstructorParameters to the new style's fields.
        /// </summary>
        RangeStyle rangeStyle;
        T [] discreetValues;
        T quantizeStep;

        public T Default { get { return defaultValue; } set { this.defaultValue = value; } }
        public T Minimum { get { return minimum; } set { this.minimum = value; } }
        public T Maximum { get { return maximum; } set { this.maximum = value; } }
        public RangeStyle RangeStyle { get { return rangeStyle; }  set { this.rangeStyle = value; } }

        public T [] DiscreetValues { get { return discreetValues; } set { this.discreetValues = value; } }
        public T QuantizeStep { get { return quantizeStep; } set { this.quantizeStep = value; } }

        /// <summary>
        /// The parameters of an attribute named name that match the constructor which built this
        /// data: the value list for discrete, the step for quantized, otherwise the default and
        /// the range.
        /// </summary>
        public object[] GetConstructorParameters(string name)
        {
            if (rangeStyle == RangeStyle.Discreet)
                return new object[] { name, defaultValue, discreetValues };
            if (rangeStyle == RangeStyle.Quantized)
                return new object[] { name, defaultValue, minimum, maximum, quantizeStep };
            return new object[] { name, defaultValue, minimum, maximum };
        }

        public AudioFileMetadataNumericData(T defaultValue, T minimum, T maximum)
        {
            this.defaultValue = defaultValue;
            this.minimum = minimum;
            this.maximum = maximum;
            this.rangeStyle = RangeStyle.Continuous;

            // Non-discrete styles get an empty list instead of null, so DiscreetValues is non-null
            // after construction; quantizeStep keeps default(T) for the continuous style.
            this.discreetValues = new T[0];
        }

        public AudioFileMetadataNumericData(T defaultValue, T[] discreetValues)
        {
            if (discreetValues == null)
            {
                throw new ArgumentNullException("AudioFileMetadataNumericData::AudioFileMetadataNumericData - discreetValues cannot be null");
            }

            // An empty list is rejected like a null one, so a discrete Validate always has at
            // least one candidate; the array is kept by reference, not copied.
            if (discreetValues.Length == 0)
            {
                throw new ArgumentNullException("AudioFileMetadataNumericData::AudioFileMetadataNumericData - discreetValues cannot be null");
            }

            this.defaultValue = defaultValue;
            this.rangeStyle = RangeStyle.Discreet;

            this.discreetValues = discreetValues;
        }

        public AudioFileMetadataNumericData(T defaultValue, T minimum, T maximum, T quantizeStep)
        {
            this.defaultValue = defaultValue;
            this.minimum = minimum;
            this.maximum = maximum;
            this.rangeStyle = RangeStyle.Quantized;

            this.discreetValues = new T[0];
            this.quantizeStep = quantizeStep;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Validate(object value)
        {
            // A null value throws NullReferenceException here. Otherwise the value must be exactly
            // T, or an AudioFileMetadataValue whose type argument is exactly T. A boxed int
            // offered to byte data falls to the final else and returns false.
            if ((value.GetType() == typeof(T)))
            {
                T t = (T)value;
            }
            else if ((value.GetType().IsGenericType) && (value.GetType().GetGenericTypeDefinition() == typeof(AudioFileMetadataValue<>)) &&
                     (value.GetType().GetGenericArguments()[0] == typeof(T)))
            {
                {
                    AudioFileMetadataValue<T> sv = (AudioFileMetadataValue<T>)value;
                    {
                        // An unset wrapper is accepted without any list check, and a set one is
                        // unwrapped so the final test sees the bare T.
                        if (sv.State == PropertySetState.Unset)
                        {
                            return true;
                        }
                        else
                        {
                            {
                                value = sv.Value;
                            }
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            // A type match passes for Continuous and Quantized styles, with no range or step check;
            // Discreet passes only a value in its list.
            return (rangeStyle != RangeStyle.Discreet) ? true : Array.IndexOf(discreetValues, (T)value) >= 0;
        }
    }
}
