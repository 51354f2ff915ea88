/*
 * Pairs a value with a PropertySetState flag. Implicit conversions let plain T values flow in,
 * marked IsSet, and let either part be read back out.
 */
using System.Runtime.CompilerServices;

namespace cylerel.Io.Metadata
{
    public struct AudioFileMetadataValue<T>
    {
        PropertySetState state;
        T value;

        public PropertySetState State
        {
            get { return state; }
            set { this.state = value; }
        }

        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public AudioFileMetadataValue(T v, PropertySetState propertySetState)
        {
            state = propertySetState;
            value = v;
        }

        /// <summary>
        /// Converting to T drops the state, so an unset wrapper yields its stored value, which is
        /// default(T) if nothing was ever assigned.
        /// </summary>
        public static implicit operator T(AudioFileMetadataValue<T> v) { return v.value; }
        public static implicit operator PropertySetState(AudioFileMetadataValue<T> v) { return v.state; }
        public static implicit operator AudioFileMetadataValue<T>(T v)
        {
            AudioFileMetadataValue<T> r = new AudioFileMetadataValue<T>();
            r.state = PropertySetState.IsSet;
            r.value = v;
            return r;
        }

        [SpecialName]
        public static T op_MemberSelection(AudioFileMetadataValue<T> v)
        {
            return v.value;
        }

        /// <summary>
        /// String constants equal to the names of the two properties above.
        /// </summary>
        public class PropertyNames
        {
            public const string Value = "Value";
            public const string State = "State";

            public PropertyNames()
            {

            }
        }


    }


}
