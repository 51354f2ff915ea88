using System;
using System.IO;
using System.Reflection;

namespace cylerel.Io.Metadata
{
    /// <summary>
    /// The AudioFileMetadataFormat - an abstract class for handling
    /// audio file metadata classes - these classes contain embedded
    /// data for the an audio file (for example the artist name, track
    /// name, album name etc).
    /// </summary>
    public abstract class AudioFileMetadataFormat
    {
        #region Member Variables
        // if 'enabled' is false, we will not try and set our custom
        // tags to the file
        //
        private bool enabled = true;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="original">original AudioFileMetadataFormat object to copy</param>
        public AudioFileMetadataFormat(AudioFileMetadataFormat original)
        {
            // The copy goes through the virtual op_Assign, so a derived override runs before the
            // derived constructor body has run.
            this.op_Assign(original);
        }
        public AudioFileMetadataFormat()
        {
            
        }
        #endregion

        #region Operator Overloads
        public virtual AudioFileMetadataFormat op_Assign(AudioFileMetadataFormat original)
        {
            // Self-assignment is skipped. Derived overrides can call this base first and then copy
            // their own fields.
            if (this != original)
            {
                this.enabled = original.enabled;
            }

            return this;
        }
        #endregion

        /// <summary>
        /// The base holds nothing to reset; the enabled flag is left as it is.
        /// </summary>
        public virtual void Reset()
        {
            
        }

        /// <summary>
        /// Generic method allowing us to set common (meta) values simpler in the metadata classes which extend this class.
        /// </summary>
        /// <param name="artist">Artist name</param>
        /// <param name="title">Title of the audio file</param>
        /// <param name="album">Album (release) name</param>
        /// <param name="date">Date (ID of date)</param>
        /// <param name="comment">Comment about the file</param>
        /// <param name="rootNote">Keyboard root note the sound relates to.</param>
        public virtual void SetMetadataSimple(string artist, string title, string album, string date, string comment, int rootNote)
        {
            
        }

        /// <summary>
        /// Sets a property of a AudioFileMetadataFormat object to a given value. 
        /// 
        /// This method sets a generic format class' property values - the property
        /// is searched and if not found throws an exception.
        /// </summary>
        /// <param name="propertyName">the name of the property to set</param>
        /// <param name="value">The value to set the property  to</param>
        /// <param name="propertySetState">The PropertySetState of the property</param>
        public void SetPropertyValue(string propertyName, object value, PropertySetState propertySetState)
        {
            // Lookup is by exact, case-sensitive public instance property name on the runtime
            // type. If two properties share the name, GetProperty throws AmbiguousMatchException.
            PropertyInfo propertyInfo = this.GetType().GetProperty(propertyName);
            if (propertyInfo == null)
            {
                throw new ArgumentException("AudioFileMetadataFormat::SetPropertyValue - a property called " + propertyName + " could not be found.");
            }

            // Wrapped properties get a new AudioFileMetadataValue built from the runtime type of
            // value, so a null value throws here, and the closed type must match the property's
            // declared type or SetValue throws. An int passed to a property declared with a
            // different type argument fails.
            if (propertyInfo.PropertyType.IsGenericType == true && (propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(AudioFileMetadataValue<>)))
            {
                // convert
                object metadataValue = Activator.CreateInstance(typeof(AudioFileMetadataValue<>).MakeGenericType(new Type[] { value.GetType() }), new object[] {value, propertySetState });
                propertyInfo.SetValue(this, metadataValue, null);
            }
            else // don't use metadata value
            {
                propertyInfo.SetValue(this, value, null);
            }
        }


        /// <summary>
        /// Gets the value of the property with the given property name
        /// </summary>
        /// <param name="propertyName">name of property to get</param>
        /// <param name="propertySetState">The PropertySetState of the property</param>
        /// <returns>the object property value</returns>
        /// <exception cref="ArgumentException">thrown when the property is not found</exception>
        public object GetPropertyValue(string propertyName, ref PropertySetState propertySetState)
        {
            PropertyInfo propertyInfo = this.GetType().GetProperty(propertyName);
            if (propertyInfo == null)
            {
                throw new ArgumentException("AudioFileMetadataFormat::GetPropertyValue - a property called " + propertyName + " could not be found.");
            }

            object metadataValue = propertyInfo.GetValue(this, null);
            // For wrapped properties both the value and its State come from the wrapper. A wrapper
            // that is null makes the GetProperty call below throw.
            if (propertyInfo.PropertyType.IsGenericType == true && (propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(AudioFileMetadataValue<>)))
            {
                // we need to try and return the value with the correct set state
                PropertyInfo propertySetStateProperty = metadataValue.GetType().GetProperty("State");

                propertySetState = (PropertySetState)propertySetStateProperty.GetValue(metadataValue, null);

                PropertyInfo valueProperty = metadataValue.GetType().GetProperty("Value");
                object outVal = valueProperty.GetValue(metadataValue, null);

                if (valueProperty != null)
                {
                    return valueProperty.GetValue(metadataValue, null);
                }
                return null;
            }

            // Plain properties carry no set state of their own, so they are always reported as
            // set.
            propertySetState = PropertySetState.IsSet;
            return metadataValue;
        }

        /// <summary>
        /// Returns true if the property with the given name exists
        /// </summary>
        /// <param name="propertyName">property to check for</param>
        /// <returns>true if the property exists, false otherwise</returns>
        public bool PropertyExists(string propertyName)
        {
            // Same lookup rules as SetPropertyValue, so a name found here can still fail there
            // when the property has no setter.
            PropertyInfo propertyInfo = this.GetType().GetProperty(propertyName);
            if (propertyInfo == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The result is false when the class carries no AudioFileMetadataAttribute subclass at
        /// all, so a format with no declared validator never passes. The attribute's type must
        /// derive from AudioFileMetadataAttribute; an attribute of exactly that base type is not
        /// counted.
        /// </summary>
        public virtual bool Validate()
        {
            bool hasValidator = false;

            // validate the metadata against the validator attributes of this format
            object[] customAttributes = this.GetType().GetCustomAttributes(false);
            for (int i = 0; i < customAttributes.Length; ++i)
            {
                if (customAttributes[i].GetType().IsSubclassOf(typeof(AudioFileMetadataAttribute)) == true)
                {
                    hasValidator = true;
                    // Validators run in the order reflection returns them, and the first failure
                    // stops the loop, so later validators are not run.
                    if (((AudioFileMetadataAttribute)customAttributes[i]).Validate(this) == false)
                    {
                        return false;
                    }
                }                
            }

            return hasValidator;
        }

        /// <summary>
        /// if enabled is set to false this metadata format will not be set when we set
        /// our audio file metadata when writing an audio file
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }

        /// <summary>
        /// The base does nothing; derived formats override this to copy fields from the generic
        /// format.
        /// </summary>
        internal virtual void SetUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
        {
            
        }

        /// <summary>
        /// The base has no generic form and returns null, so callers must handle a null result.
        /// </summary>
        internal virtual AudioFileMetadataFormat GetAsGenericMetadataFormat()
        {
            return null;
        }


        #region Abstract Methods

        /// <summary>
        /// Loads the audio file metadata.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public abstract void LoadMetadata(Stream stream);

        /// <summary>
        /// Saves the audio file metadata.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="fileInfo">the audio file information</param>
        public abstract void SaveMetadata(Stream stream, AudioFileInfo fileInfo);

        public abstract AudioFileMetadataFormatType Type { get; }

        #endregion
    }
}
