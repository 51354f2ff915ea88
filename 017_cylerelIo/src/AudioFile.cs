/*
 * Abstract base for audio format readers and writers: it holds the stream, the file description
 * and a private copy of the channel-adapting rules, while subclasses supply reading, writing,
 * seeking, validation and metadata. The constructor chosen sets the mode, and only the
 * three-argument one marks the object as writing. Close, which the base Dispose reaches, drops the
 * references and frees the handle. After that FileInfo is null and GetRequiredBufferLength can no
 * longer be used.
 */
using System;

namespace cylerel.Io { 
	internal abstract class AudioFile : System.IDisposable 
	{
		private cylerel.Io.AudioFileInfo m_fileInfo;
		protected System.IO.Stream m_underlyingStream;
		/// <summary>
		/// Close frees this handle only if it is allocated, so Close can run more than once.
		/// </summary>
		protected System.Runtime.InteropServices.GCHandle m_gcHandleToThis;
		protected MultichannelAdapter m_multichannelAdapter;
		/// <summary>
		/// Channel count of the file's own layout. It stays zero here, so GetRequiredBufferLength
		/// uses it only when a subclass sets it higher than FileInfo.NumChannels.
		/// </summary>
		protected uint m_numChannelsNative;
		protected bool m_isWriting;
		
		public abstract uint Read(ref float[] audio, uint offsetInFrames, uint dataRequiredInFrames, cylerel.Io.Progress progressCallback, out bool wasCancelled);
		
		public abstract uint Write(float[] audio, uint numFrames, cylerel.Io.Progress progressCallback, out bool wasCancelled);

		public abstract long Seek(long offset, System.IO.SeekOrigin origin);
		
		public abstract bool ValidateAudioFileInfo();
		
		public abstract cylerel.Io.Metadata.AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat();

		public abstract void SetMetadataUsingGenericMetadataFormat(cylerel.Io.Metadata.AudioFileMetadataFormat genericMetadataFormat);

		public abstract bool CanAppend
		{
			get;
		}

		public abstract bool CanSeek
		{
			get;
		}
		
		protected AudioFile()
		{
			this.m_isWriting = false;
			this.m_underlyingStream = null;
			// With no stream given, the object starts in reading mode with an adapter that allows
			// 1 to 6 channels for the format and default behaviour.
			this.m_multichannelAdapter = new cylerel.Io.MultichannelAdapter(new cylerel.Io.MultichannelBehaviour(), 1, 6);
		}

		public AudioFile(System.IO.Stream stream, cylerel.Io.AudioFileInfo newFileInfo, MultichannelAdapter multichannelAdapter)
		{
			this.m_isWriting = true;
			if (stream == null)
			{
				throw new System.ArgumentNullException("AudioFile::AudioFile - stream is null");
			}
			if (newFileInfo == null)
			{
				throw new System.ArgumentNullException("AudioFile::AudioFile - newFileInfo is null");
			}
			if (newFileInfo.Format == cylerel.Io.AudioFormat.Unknown)
			{
				throw new System.ArgumentException("AudioFile::AudioFile - newFileInfo must have a valid format set");
			}
			this.m_underlyingStream = stream;
			this.m_fileInfo = newFileInfo;
			// Writing starts from an empty file. This also resets the caller's own object, because
			// m_fileInfo holds the same reference.
			newFileInfo.NumFrames = 0;
			// The test holds only when the stream's runtime type is exactly FileStream; a subclass
			// does not match.
			if (stream.GetType().IsAssignableFrom(typeof(System.IO.FileStream)))
			{
				this.m_fileInfo.FilePath = ((System.IO.FileStream) stream).Name;
			}
			// The adapter is copied, behaviour included, so later changes to the caller's adapter
			// do not reach this file. A null adapter fails inside the copy.
			this.m_multichannelAdapter = new cylerel.Io.MultichannelAdapter(multichannelAdapter);
		}

		public AudioFile(System.IO.Stream stream, MultichannelAdapter multichannelAdapter)
		{
			this.m_isWriting = false;
			if (stream == null)
			{
				throw new System.ArgumentNullException("AudioFile::AudioFile - stream is null");
			}
			this.m_underlyingStream = stream;
			this.m_multichannelAdapter = new cylerel.Io.MultichannelAdapter(multichannelAdapter);
		}
		
		private void DisposeManagedResources()
		{
			this.Close();
		}
		
		public virtual void Close()
		{
			// The stream is only released here, not closed or disposed, so its owner must still
			// close it.
			this.m_underlyingStream = null;
			if (this.m_gcHandleToThis.IsAllocated)
			{
				this.m_gcHandleToThis.Free();
			}
			this.m_fileInfo = null;
		}
		
		public int GetRequiredBufferLength(uint dataRequiredInFrames)
		{
			uint t;
	
			t = this.m_numChannelsNative;
			
			if (t >= this.m_fileInfo.NumChannels)
			{
				// The buffer must fit the wider of the native and described layouts. Native 2,
				// described 6 and 1024 frames give 6144 samples.
				return (int) (t * dataRequiredInFrames);
			}
			return (int) (this.m_fileInfo.NumChannels * dataRequiredInFrames);
		}
		
		public cylerel.Io.AudioFileInfo FileInfo
		{
			get
			{
				return m_fileInfo;
			}
			set
			{
					m_fileInfo = value;
			}
		}
		
		public System.IO.Stream BaseStream
		{
			get
			{
				return m_underlyingStream;
			}
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.DisposeManagedResources();
			}
		}
		
		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize((object) this);
		}
	}
}
