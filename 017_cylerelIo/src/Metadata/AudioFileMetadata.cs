using System;
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
	/// <summary>
	/// A holder for a list of AudioFileMetadataFormat objects
	/// </summary>
	public class AudioFileMetadata : IDisposable
	{
		/// <summary>
		/// Constructor AudioFileMetadata
		/// </summary>
		/// <param name="other">The other AudioFileMetadata to copy from</param>
		public AudioFileMetadata(AudioFileMetadata other)
		{
			// initialise member variables
			m_supportedFormatTypes = (AudioFileMetadataFormatType)uint.MaxValue;
			// The mask above has every bit set, so every format type counts as supported until
			// SupportedFormatTypes narrows it.
			m_metadataFormats = new List<AudioFileMetadataFormat>();
			
			// copy
			op_Assign(other);
		}
		
		/// <summary>
		/// Constructor AudioFileMetadata
		/// </summary>
		public AudioFileMetadata()
		{
			// initialise member variables
			m_supportedFormatTypes = (AudioFileMetadataFormatType)uint.MaxValue;
			m_metadataFormats = new List<AudioFileMetadataFormat>();
		}
		
		/// <summary>
		/// Helper method used by Dispose(bool)
		/// </summary>
		private void Cleanup()
		{
			// clear the m_metadataFormats list
			m_metadataFormats.Clear();
			// After disposal the list is null, so any later call that touches it throws
			// NullReferenceException.
			m_metadataFormats = null;
			m_supportedFormatTypes = AudioFileMetadataFormatType.None;
		}

		/// <summary>
		/// Copy the passed in AudioFileMetadata to this
		/// </summary>
		/// <param name="rhs">The AudioFileMetadata to copy the state from</param>
		/// <returns>This AudioFileMetadata</returns>
		public AudioFileMetadata op_Assign(AudioFileMetadata rhs)
		{
			// Reference check: assigning an object to itself would clear its own list before the
			// loop copies from it, leaving it empty.
			if (this != rhs)
			{
				// clone member variables
				m_supportedFormatTypes = rhs.m_supportedFormatTypes;

				// deep copy of allocated objects
				m_metadataFormats.Clear();
				foreach(AudioFileMetadataFormat rhsMetadataFormat in rhs.m_metadataFormats)
				{
					// create a concrete type and copy the state over
					object[] args = new object[0] { };
					// Each copy is built through the runtime type's public parameterless
					// constructor, so every concrete format needs one; without it GetConstructor
					// returns null and the call throws.
					AudioFileMetadataFormat metadataFormat = (AudioFileMetadataFormat)rhsMetadataFormat.GetType().GetConstructor(Type.EmptyTypes).Invoke(args);
					// State then comes from the format's own op_Assign, so this object holds its
					// own format instances rather than sharing rhs's.
					metadataFormat.op_Assign(rhsMetadataFormat);
					
					// cache the metadata format
					m_metadataFormats.Add(metadataFormat);
				}

				// call SupportedFormatTypes to ensure that any unsupported formats are removed
				SupportedFormatTypes = rhs.m_supportedFormatTypes;

				// clone member variables
				m_isLoaded = rhs.m_isLoaded;
			}

			return this;
		}

		/// <summary>
		/// Check if the metadata contains the specified formats
		/// </summary>
		/// <param name="types">The AudioFileMetadataFormatTypes to check</param>
		/// <returns>true if this object contains all of the specified formats</returns>
		public bool ContainsMetadataFormat(AudioFileMetadataFormatType types)
		{
			// A requested flag counts as found only when a format's Type equals that single enum
			// value exactly; a format with a combined Type does not satisfy it.
			AudioFileMetadataFormatType[] formatTypes = ((AudioFileMetadataFormatType[])(Enum.GetValues(typeof(AudioFileMetadataFormatType))));
			for(int formatIndex = 0; formatIndex < formatTypes.Length; formatIndex++)
			{
				if(types.HasFlag(formatTypes[formatIndex]))
				{
					bool found = false;
					for(int metadataFormatIndex = 0; metadataFormatIndex < m_metadataFormats.Count; metadataFormatIndex++)
					{
						if(m_metadataFormats[metadataFormatIndex].Type == formatTypes[formatIndex])
						{
							found = true;
							break;
						}
					}

					//is not available then return false
					if (!found)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Check if this object can store the specified metadata formats
		/// </summary>
		/// <param name="types">The AudioFileMetadataFormatTypes to check</param>
		/// <returns>true if this object supports all of the specified formats</returns>
		public bool SupportsMetadataFormat(AudioFileMetadataFormatType types)
		{
			AudioFileMetadataFormatType[] formatTypes = ((AudioFileMetadataFormatType[])(Enum.GetValues(typeof(AudioFileMetadataFormatType))));
			for(int formatIndex = 0; formatIndex < formatTypes.Length; formatIndex++)
			{
				// Fails as soon as any requested flag lies outside the supported mask.
				if((types.HasFlag(formatTypes[formatIndex])) && !(m_supportedFormatTypes.HasFlag(formatTypes[formatIndex])))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Add AudioFileMetadataFormats to the metadataFormats list.
		/// </summary>
		/// <param name="metadataFormats">A list of AudioFileMetadataFormats to add. Must not be null.</param>
		public void AddMetadataFormats(List<AudioFileMetadataFormat> metadataFormats)
		{
			// null object check
			if (metadataFormats == null)
			{
				throw new ArgumentNullException("AddMetadataFormats: metadataFormats must not be null");
			}

			// return immediately if there is nothing to do
			if (metadataFormats.Count == 0)
			{
				return;
			}

			// perform unsupported format check
			for (int index = 0; index < metadataFormats.Count; index++)
			{
				// All three checks run before anything is added, so a rejected list leaves this
				// object unchanged.
				if (!SupportsMetadataFormat(metadataFormats[index].Type))
				{
					throw new Exception("AddMetadataFormats: metadataFormats contains an unsupported format");
				}
			}

			// perform duplicate format check
			for (int index1 = 0; index1 < metadataFormats.Count; index1++)
			{ 
				// Pairwise comparison; any two entries with the same Type, e.g. entries 0 and 2,
				// reject the whole list.
				for (int index2 = 0; index2 < metadataFormats.Count; index2++)
				{ 
					if(index1 != index2 && metadataFormats[index1].Type == metadataFormats[index2].Type)
					{
						throw new Exception("AddMetadataFormats: metadataFormats contains duplicate formats");
					}
				}
			}

			// perform a check to see if any of the formats already exist
			for (int index = 0; index < metadataFormats.Count; index++)
			{
				if (ContainsMetadataFormat(metadataFormats[index].Type) == true)
				{
					throw new Exception("AddMetadataFormats: a format already exists for one of the formats contained in metadataFormats");
				}
			}

			// cache all of the formats
			for (int index = 0; index < metadataFormats.Count; index++)
			{
				// The caller's format objects are stored by reference, not copied.
				m_metadataFormats.Add(metadataFormats[index]);
			}
		}
		
		/// <summary>
		/// Add an AudioFileMetadataFormat to the metadataFormats list
		/// </summary>
		/// <param name="metadataFormat">The AudioFileMetadataFormat to add. Must not be null.</param>
		public void AddMetadataFormat(AudioFileMetadataFormat metadataFormat)
		{
			// null object check
			if (metadataFormat == null)
			{
				throw new ArgumentNullException("AddMetadataFormat: metadataFormat must not be null");
			}

			// perform unsupported format check
			if (!SupportsMetadataFormat(metadataFormat.Type))
			{
				throw new Exception("AddMetadataFormat: metadataFormat is an unsupported format");
			}

			// perform a check to see if any of the formats already exist
			if (ContainsMetadataFormat(metadataFormat.Type) == true)
			{
				throw new Exception("AddMetadataFormat: a format already exists for one of the formats contained in metadataFormats");
			}
			
			m_metadataFormats.Add(metadataFormat);
		}

		/// <summary>
		/// Get all meta data formats that match the specified types
		/// </summary>
		/// <param name="types">The AudioFileMetadataFormatTypes to include</param>
		/// <returns>List<AudioFileMetadataFormat></returns>
		public List<AudioFileMetadataFormat> GetMetadataFormats(AudioFileMetadataFormatType types)
		{
			List<AudioFileMetadataFormat> metadataFormats = new List<AudioFileMetadataFormat>();
			for(int index = 0; index < m_metadataFormats.Count; index++)
			{
				// A format matches when every bit of its Type lies within types, so passing
				// several flags returns every format they cover.
				if(types.HasFlag(m_metadataFormats[index].Type) == true)
				{
					metadataFormats.Add(m_metadataFormats[index]);
				}
			}

			return metadataFormats;
		}

		/// <summary>
		/// Get the specified unique meta data format 
		/// </summary>
		/// <param name="type">The AudioFileMetadataFormatType to get</param>
		/// <returns>The AudioFileMetadataFormat or null if not found</returns>
		public AudioFileMetadataFormat GetMetadataFormat(AudioFileMetadataFormatType type)
		{
			for(int index = 0; index < m_metadataFormats.Count; index++)
			{
				// Returns the first match in list order; if type holds several flags, which format
				// comes back depends on insertion order.
				if(type.HasFlag(m_metadataFormats[index].Type) == true)
				{
					return m_metadataFormats[index];
				}
			}

			return null;
		}

		/// <summary>
		/// Remove meta data formats that match the specified types
		/// </summary>
		/// <param name="types">The AudioFileMetadataFormatTypes to remove</param>
		public void RemoveMetadataFormats(AudioFileMetadataFormatType types)
		{
			// create a list of the formats matching the specified types
			List<AudioFileMetadataFormat> metadataFormats = new List<AudioFileMetadataFormat>();
			// Matches are collected first because removing from m_metadataFormats while indexing
			// it would skip elements.
			for(int index = 0; index < m_metadataFormats.Count; index++)
			{
				if(types.HasFlag(m_metadataFormats[index].Type) == true)
				{
					metadataFormats.Add(m_metadataFormats[index]);
				}
			}

			// remove each element in metadataFormats from m_metadataFormats
			for(int index = 0; index < metadataFormats.Count; index++)
			{
				m_metadataFormats.Remove(metadataFormats[index]);
			}
		}

		/// <summary>
		/// Formats (property)
		/// </summary>
		public List<AudioFileMetadataFormat> Formats
		{
			get { return m_metadataFormats; }
			// The getter hands out the live list, and the setter replaces it without the
			// supported, duplicate or existing-format checks the Add methods apply.
			set { m_metadataFormats = value; }
		}
		/// <summary>
		/// Get/Set the types of format supported
		/// </summary>
		/// <returns>AudioFileMetadataFormatType</returns>
		public AudioFileMetadataFormatType SupportedFormatTypes
		{
			get { return m_supportedFormatTypes; }
			internal set 
			{ 
				// remove any unsupported formats
				AudioFileMetadataFormatType unsupportedFormats = (AudioFileMetadataFormatType)(~value);
				// The mask is stored before removal; a format is removed only when none of its
				// Type bits are in value, the same test Validate uses.
				m_supportedFormatTypes = value;
				RemoveMetadataFormats(unsupportedFormats);
			}
		}
		/// <summary>
		/// Get / Set  whether the metadata is loaded. Used to check reload the metadata when a class in non-constant and settings may potentially change
		/// </summary>
		/// <returns>Whether the metadata is loaded</returns>
		public bool IsLoaded
		{
			get { return m_isLoaded; }
			set { m_isLoaded = value; }
		}

		/// <summary>
		/// Returns whether or not the metadata contains valid values
		/// </summary>
		/// <returns>Whether the metadata is valid</returns>
		public bool Validate()
		{
			// make sure every format is supported and valid
			for (int index = 0; index < m_metadataFormats.Count; index++)
			{
				// A format passes this check if at least one of its Type bits is supported.
				if ((m_metadataFormats[index].Type & m_supportedFormatTypes) == 0)
				{
					return false;
				}

				if (!m_metadataFormats[index].Validate())
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Dispose the object
		/// </summary>
		/// <param name="disposing">Whether we are disposing ourselves</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Free other state (managed objects).
				Cleanup();
			}
		}

		/// <summary>
		/// Dispose the object
		/// </summary>
		public void Dispose()
		{
		    Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		// member variables
		private List<AudioFileMetadataFormat> m_metadataFormats;
		private bool m_isLoaded;
		private AudioFileMetadataFormatType m_supportedFormatTypes;
	};
}
