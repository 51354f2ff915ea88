/*
 * Audio file classes for headerless raw sample data, plus two thin subclasses of
 * AudioFileLibSndFile. AudioFileRaw either starts an empty writable stream from a given
 * AudioFileInfo, or opens an existing stream. When opening, a client callback supplies the channel
 * count and bit depth, and the frame count is derived from the stream length. Read and Write
 * convert between interleaved floats and packed bytes one sample at a time through
 * SampleConverter. A MultichannelAdapter maps between the channel count stored in the stream and
 * the count exposed in FileInfo. AudioFileSd2 and AudioFileSnd add only constructors, fixed flags
 * and empty metadata hooks.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

using cylerel.Io.Metadata;

namespace cylerel.Io
{
	/// <summary>
	/// m_numChannelsNative is the channel count as stored in the stream, while FileInfo.NumChannels
	/// is the adapted count callers see. Byte sizes, frame counts and seeks are computed from the
	/// native count.
	/// </summary>
	sealed class AudioFileRaw : AudioFile
	{
        protected AudioFileRaw() { }

        /// <summary>
        /// Create mode. The format comes from newFileInfo through the base constructor, and the
        /// native channel count is then derived from it by the adapter.
        /// </summary>
        public AudioFileRaw(System.IO.Stream stream, System.IO.FileAccess fileAccess, AudioFileInfo newFileInfo, MultichannelBehaviour multichannelBehaviour)
            : base(stream, newFileInfo, new MultichannelAdapter(multichannelBehaviour, 1, 8))
        {
            // passed becomes true only after every check succeeds. If any check throws, the
            // finally block runs Dispose(true), so the base class is disposed before the exception
            // leaves the constructor.
            bool passed = false;

            try
            {
                ///Check for appropriate file access modes
                if (fileAccess != System.IO.FileAccess.Write
                    && fileAccess != System.IO.FileAccess.ReadWrite)
                    throw new System.ArgumentException("AudioFileRaw::AudioFileRaw - fileAccess must be write, or readwrite");

                // FileAccess only states intent, so the stream itself must also accept writes.
                if (!stream.CanWrite)
                {
                    throw new System.ArgumentException("AudioFileRaw::AudioFileRaw - cannot write to stream");
                }

                // Samples are written from the current position with no header, so a stream that
                // already holds data is refused.
                if (m_underlyingStream.Length > 0)
                {
                    throw new System.ArgumentException("AudioFileRaw::AudioFileRaw - stream must be empty");
                }

                // The adapter checks that the requested channel count can be written before the
                // native count is fixed from it.
                m_multichannelAdapter.CanWriteNumChannels(FileInfo.NumChannels);
                m_numChannelsNative = m_multichannelAdapter.GetNumChannelsWhenWriting(FileInfo.NumChannels);

                passed = true;

            }
            finally
            {
                if (!passed)
                {
                    Dispose(true);
                }
            }
        }



		/// <summary>
		/// Open mode. A raw stream carries no format description, so the channel count and bit
		/// depth must come from the caller's RawFileParameters callback.
		/// </summary>
		public AudioFileRaw(System.IO.Stream stream, System.IO.FileAccess fileAccess, ReaderBehaviour readerBehaviour)
            : base(stream, new MultichannelAdapter(readerBehaviour.MultichannelBehaviour, 1, 8))
        {
            bool passed = false;

            try
            {
                // Read and write capabilities are checked separately, so ReadWrite requires both.
                if (fileAccess == System.IO.FileAccess.Read
                    || fileAccess == System.IO.FileAccess.ReadWrite)
                {
                    if (!stream.CanRead)
                    {
                        throw new System.ArgumentException("AudioFileRaw::AudioFileRaw - cannot read from stream");
                    }
                }

                if (fileAccess == System.IO.FileAccess.Write
                    || fileAccess == System.IO.FileAccess.ReadWrite)
                {
                    if (!stream.CanWrite)
                    {
                        throw new System.ArgumentException("AudioFileRaw::AudioFileRaw - cannot write to stream");
                    }
                }


				// Without the callback there is no way to learn the layout, so opening fails here.
				if(readerBehaviour.RawFileParameters==null)
				{
					throw new System.ArgumentException( "AudioFileRaw::AudioFileRaw - ReaderBehaviour.RawFileParameters must not be null when opening RAW audio files" );
				}
				FileInfo = new AudioFileInfo(AudioFormat.Raw);

                // This is true when the stream's runtime type is FileStream itself, which lets the
                // cast below succeed and records the file name.
                if (stream.GetType().IsAssignableFrom(typeof(System.IO.FileStream)))
                {
                    FileInfo.FilePath = ((System.IO.FileStream)stream).Name;
                }


                // These defaults are passed to the callback by reference, and it may overwrite
                // either of them.
                uint numChannels = 0;
				UncompressedBitDepth bitDepth  = UncompressedBitDepth.Unsigned8;

                // A false return aborts the open: FileInfo is cleared and the file closed before
                // the throw, and the finally block then disposes the object.
                if( readerBehaviour.RawFileParameters(ref numChannels, ref bitDepth) == false )
				{
                    FileInfo = null;
                    Close();
                    throw new System.Exception("AudioFileRaw::AudioFileRaw - client code returned false in ReaderBehaviour.RawFileParameters");
				}

                // The stored count is kept unchanged for byte arithmetic, while FileInfo receives
                // the adapted count.
                m_numChannelsNative = numChannels;
				FileInfo.NumChannels = m_multichannelAdapter.GetNumChannelsWhenReading( numChannels );
				FileInfo.BitDepth = bitDepth;


                // The frame count is the stream length divided by the bytes in one native frame.
                // For example, 176400 bytes with 2 native channels at Signed16 gives 176400 / 4 =
                // 44100 frames. Integer division drops a trailing partial frame. An unlisted bit
                // depth leaves NumFrames unset.
                if (FileInfo.NumChannels > 0)
                {
                    switch (FileInfo.BitDepth)
                    {
                        case UncompressedBitDepth.Unsigned8:
                            FileInfo.NumFrames = (uint)stream.Length / (m_numChannelsNative);
                            break;
                        case UncompressedBitDepth.Signed16:
                            FileInfo.NumFrames = (uint)stream.Length / (m_numChannelsNative * 2);
                            break;
                        case UncompressedBitDepth.Signed24:
                            FileInfo.NumFrames = (uint)stream.Length / (m_numChannelsNative * 3);
                            break;
                        case UncompressedBitDepth.Signed32:
                        case UncompressedBitDepth.Float:
                            FileInfo.NumFrames = (uint)stream.Length / (m_numChannelsNative * 4);
                            break;
                        case UncompressedBitDepth.Double:
                            FileInfo.NumFrames = (uint)stream.Length / (m_numChannelsNative * 8);
                            break;
                        default:
                            break;
                    }
                }


                // Rejects channel counts outside 1 to 8 and any bit depth not among the six listed
                // there.
                if (ValidateAudioFileInfo() == false)
                {
                    FileInfo = null;
                    Close();
                    throw new System.Exception("AudioFileRaw::AudioFileRaw - audio file was opened but format could not be determined");
                }

                passed = true;
            }
            finally
            {
                if (!passed)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// This class holds no managed resources of its own, so Dispose calls this as an empty
        /// step.
        /// </summary>
        void DisposeManagedResources() { }

        public sealed override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Reads up to dataRequiredInFrames native frames into audio, starting at offsetInFrames,
        /// and the adapter then remaps the channels in place. Returns the number of frames read, or
        /// 0 when the progress callback cancels.
        /// </summary>
        public sealed override uint Read( ref float[] audio, uint offsetInFrames, uint dataRequiredInFrames, Progress progressCallback, out bool wasCancelled)
        {
            if (audio == null)
            {
                throw new System.ArgumentNullException("AudioFileRaw::Read - audio is null");
            }

            wasCancelled = false;

            // The adapter checks the buffer length and the requested range before any bytes are
            // consumed.
            m_multichannelAdapter.CanReadIntoBuffer(this.m_numChannelsNative, audio.Length, (int)offsetInFrames, (int)dataRequiredInFrames);

            // The scratch buffer is sized for the widest sample, an 8-byte double; each case fills
            // only its own width.
            byte[] byteData = new byte[8];
            uint numTotalFramesExpected = 0;
            
            int bytesRead;

            float tempData = 0;
            uint iChannel, iProgress, lastProgress=0;

            var offsetInSamples = FileInfo.NumChannels * offsetInFrames;

            bytesRead = 0;
            uint numFramesRead = 0;
            // Each native channel's sample is read in turn. A short read of any sample sets
            // bytesRead to 0, which ends both loops, so a frame cut off part-way is not counted.
            for (; numFramesRead < dataRequiredInFrames; ++numFramesRead)
            {
                for (iChannel = 0; iChannel < this.m_numChannelsNative; ++iChannel)
                {
                    switch (FileInfo.BitDepth)
                    {
                        case UncompressedBitDepth.Unsigned8:
                            bytesRead = m_underlyingStream.Read(byteData, 0, 1);
                            if (bytesRead == 1)
                            {
                                tempData = SampleConverter.ToFloatFromByte(byteData, 0);
                            }
                            else bytesRead = 0;
                            break;
                        case UncompressedBitDepth.Signed16:
                            bytesRead = m_underlyingStream.Read(byteData, 0, 2);
                            if (bytesRead == 2)
                            {
                                tempData = SampleConverter.ToFloatFromInt16(byteData, 0);
                            }
                            else bytesRead = 0;
                            break;
                        case UncompressedBitDepth.Signed24:
                            bytesRead = m_underlyingStream.Read(byteData, 0, 3);
                            if (bytesRead == 3)
                            {
                                tempData = SampleConverter.ToFloatFromInt24(byteData, 0);
                            }
                            else bytesRead = 0;
                            break;
                        case UncompressedBitDepth.Signed32:
                            bytesRead = m_underlyingStream.Read(byteData, 0, 4);
                            if (bytesRead == 4)
                            {
                                tempData = SampleConverter.ToFloatFromInt32(byteData, 0);
                            }
                            else bytesRead = 0;
                            break;
                        case UncompressedBitDepth.Float:
                            bytesRead = m_underlyingStream.Read(byteData, 0, 4);
                            if (bytesRead == 4)
                            {
                                tempData = SampleConverter.ToFloatFromFloat(byteData, 0);
                            }
                            else bytesRead = 0;
                            break;
                        case UncompressedBitDepth.Double:
                            bytesRead = m_underlyingStream.Read(byteData, 0, 8);
                            if (bytesRead == 8)
                            {
                                tempData = SampleConverter.ToFloatFromDouble(byteData, 0);
                            }
                            else bytesRead = 0;
                            break;
                        default:
                            bytesRead = 0;
                            break;
                    }

                    // Leaving the channel loop here keeps a partial frame out of the buffer write
                    // below.
                    if (bytesRead == 0)
                        break;

                    // Samples are stored interleaved. With 2 native channels, channel 1 of frame 3
                    // goes to index 2*3+1 plus offsetInSamples.
                    audio[this.m_numChannelsNative * numFramesRead + iChannel + offsetInSamples] = tempData;
                }

                if (bytesRead == 0)
                    break;

                // Progress is an integer percent that is reported only when it rises. With 200
                // frames requested, frame 0 gives 0 and no call, and frame 2 gives 1 and the first
                // call. A callback that returns true cancels the read.
                ++numTotalFramesExpected;
                iProgress = (numFramesRead * 100) / dataRequiredInFrames;
                if (iProgress > lastProgress)
                {
                    lastProgress = iProgress;
                    if (progressCallback != null)
                    {
                        wasCancelled = (progressCallback(iProgress, "") == true);
                        if (wasCancelled == true)
                            break;
                    }
                }
            }
                
            // On cancel, the adapter step is skipped and 0 is returned, even though samples were
            // already placed in audio.
            if (wasCancelled)
                return 0;

            // Remaps the frames just read from the native layout to the FileInfo.NumChannels
            // layout, starting at offsetInFrames.
            m_multichannelAdapter.Adapt(audio, this.m_numChannelsNative, FileInfo.NumChannels, offsetInFrames, numTotalFramesExpected);

            // The final 100 report is made whenever the read was not cancelled, including when it
            // stopped early at the end of the stream.
            if (progressCallback != null)
            {
                progressCallback(100, "");
            }

            return numTotalFramesExpected;
		}

		/// <summary>
		/// Encodes frames from audio at the stream's current position. Returns the number of frames
		/// written, or 0 when the stream is not writable or the callback cancels.
		/// </summary>
		public sealed override uint Write(float[] audio, uint numFrames, Progress progressCallback, out bool wasCancelled)
		{
			wasCancelled=false;

            if (m_underlyingStream.CanWrite == false)
                return 0;


            m_multichannelAdapter.CanWriteFromBuffer(FileInfo.NumChannels, audio.Length, (int)numFrames);
            // The adapter converts audio from the FileInfo.NumChannels layout to the native layout
            // in the same array and returns the frame count to encode.
            numFrames = m_multichannelAdapter.Adapt(audio, FileInfo.NumChannels, this.m_numChannelsNative, 0, numFrames);

            int audioSize = 0;

			byte[] byteData= null;
			float tempData;
			uint numTotalFramesWritten=0;
			uint iChannel, iFrames, iProgress, lastProgress=0;

			for (iFrames=0;iFrames<numFrames; ++iFrames)
			{
				for (iChannel=0;iChannel<this.m_numChannelsNative; ++iChannel)
				{
                    // audioSize is the index of the sample about to be read. Reaching audio.Length
                    // stops the channel loop and then the frame loop, so a frame that does not fit
                    // is not counted.
                    audioSize = (int)(this.m_numChannelsNative * iFrames + iChannel);
                    if (audioSize >= audio.Length)
                        break;

                    tempData = audio[this.m_numChannelsNative * iFrames + iChannel];
    
                    // SampleConverter produces the byte encoding that matches FileInfo.BitDepth
                    // for each float.
                    switch (FileInfo.BitDepth)
                    {
                        case UncompressedBitDepth.Unsigned8:
                            byteData = SampleConverter.ToByteAsBytesFromFloat(tempData);
                            break;
                        case UncompressedBitDepth.Signed16:
                            byteData = SampleConverter.ToInt16AsBytesFromFloat(tempData);
                            break;
                        case UncompressedBitDepth.Signed24:
                            byteData = SampleConverter.ToInt24AsBytesFromFloat(tempData);
                            break;
                        case UncompressedBitDepth.Signed32:
                            byteData = SampleConverter.ToInt32AsBytesFromFloat(tempData);
                            break;
                        case UncompressedBitDepth.Float:
                            byteData = SampleConverter.ToFloatAsBytesFromFloat(tempData);
                            break;
                        case UncompressedBitDepth.Double:
                            byteData = SampleConverter.ToDoubleAsBytesFromFloat(tempData);
                            break;
                        default:
                            break;
                    }

					if(byteData!=null)
                    {
						m_underlyingStream.Write( byteData, 0, byteData.Length );
                    }
				}

                // This repeats the buffer-end test so the outer loop also stops before counting
                // the incomplete frame.
                if (audioSize >= audio.Length)
                    break;

                ++numTotalFramesWritten;
                // Uses the same rising-percent progress rule as Read. A true return stops further
                // frames, but bytes already written stay in the stream.
                iProgress = (iFrames * 100) / numFrames;
                if (iProgress > lastProgress)
                {
                    lastProgress = iProgress;
                    if (progressCallback != null)
                    {

                        wasCancelled = (progressCallback(iProgress, "") == true);
                        if (wasCancelled == true)
                            break;
                    }
                }
            }

            // A cancelled write reports 0 frames, although the stream keeps the frames written
            // before the cancel.
            if (wasCancelled)
                return 0;

            if (progressCallback != null)
            {
                progressCallback(100, "");
            }

            return numTotalFramesWritten;

		}
		
		/// <summary>
		/// Moves the stream by whole frames of the native channel count; returns the new frame.
		/// </summary>
		public sealed override long Seek(long offset, System.IO.SeekOrigin origin)
		{
            // Frame size in bytes is the native channel count times the bit count, divided by 8.
            // For example, 2 channels with a BitDepthAsUInt of 16 gives 4 bytes, so offset 10
            // seeks to byte 40 and the result 40 / 4 returns frame 10. A position that is not on a
            // frame boundary is rounded down.
            long frameSize = m_numChannelsNative * FileInfo.BitDepthAsUInt / 8;
            return m_underlyingStream.Seek(offset * frameSize, origin) / frameSize;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public sealed override bool ValidateAudioFileInfo()
		{
            // Only 1 to 8 channels are accepted, and only the six bit depths that Read and Write
            // can encode.
            if (FileInfo.NumChannels < 1 || FileInfo.NumChannels > 8)
            { return false; }

            switch (FileInfo.BitDepth)
            {
                case UncompressedBitDepth.Unsigned8:
                case UncompressedBitDepth.Signed16:
                case UncompressedBitDepth.Signed24:
                case UncompressedBitDepth.Signed32:
                case UncompressedBitDepth.Float:
                case UncompressedBitDepth.Double:
                    return true;
                default:
                    return false;
            }
        }


		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsStreamOfAudioFileType( System.IO.Stream stream )
		{
            return true;
		}

		/// <summary>
		/// No metadata is produced here: the getter returns null and the setter below does nothing.
		/// </summary>
		public sealed override AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
		{
			return null;
		}
		
        public sealed override void SetMetadataUsingGenericMetadataFormat( AudioFileMetadataFormat genericMetadataFormat )
		{
			
		}

		/// <summary>
		/// Appending and seeking are both reported as available; Seek works in whole native frames.
		/// </summary>
		public override bool CanAppend {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		public override bool CanSeek {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// When disposing, this class's own managed state is released first, and the base is
			// disposed in finally even if that step throws. The finalizer path disposes only the
			// base.
			if (disposing)
			{
				try
				{
                    DisposeManagedResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
	
	
	



	/// <summary>
	/// A thin subclass of AudioFileLibSndFile that always uses a default MultichannelBehaviour. It
	/// adds only fixed answers: validation passes, content probing returns false, metadata is null,
	/// and the metadata hooks are empty.
	/// </summary>
	sealed class AudioFileSd2 : AudioFileLibSndFile
	{
        protected AudioFileSd2() { }

        /// <summary>
        /// One constructor passes an AudioFileInfo on to the base and the other does not; both hand
        /// over a new default MultichannelBehaviour.
        /// </summary>
        public AudioFileSd2(System.IO.Stream stream, System.IO.FileAccess fileAccess, AudioFileInfo newFileInfo)
            : base(stream, fileAccess, newFileInfo, new MultichannelBehaviour())
        {

        }

        public AudioFileSd2(System.IO.Stream stream, System.IO.FileAccess fileAccess)
            : base(stream, fileAccess, new MultichannelBehaviour())
        {

        }


        void DisposeManagedResources() { }

        [return: MarshalAs(UnmanagedType.U1)]
		public sealed override bool ValidateAudioFileInfo()
		{
			return true;
		}
    
                
		/// <summary>
		/// Returns false for any stream without reading it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsStreamOfAudioFileType( System.IO.Stream stream )
		{
			return false;
		}
                
                
		public sealed override AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
		{
			return null;
		}
                
        public sealed override void SetMetadataUsingGenericMetadataFormat( AudioFileMetadataFormat genericMetadataFormat )
		{
		}

		public override bool CanAppend {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		public override bool CanSeek {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		
		/// <summary>
		/// These overrides replace the base's metadata load and save hooks with empty bodies, so
		/// this type reads and writes no metadata.
		/// </summary>
		protected sealed override void LoadMetadata()
		{
            
		}
        
        protected sealed override void SaveMetadataFileStart()
		{
			
		}
                
        protected sealed override void SaveMetadataFileEnd()
		{
			
		}

		/// <summary>
		/// Follows the same disposal order as AudioFileRaw: its own empty cleanup first, then the
		/// base in finally.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
                    DisposeManagedResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}



	/// <summary>
	/// Has the same shape as AudioFileSd2: a default MultichannelBehaviour, fixed validation and
	/// probing answers, and empty metadata hooks over AudioFileLibSndFile.
	/// </summary>
	sealed class AudioFileSnd : AudioFileLibSndFile
	{
        protected AudioFileSnd() { }

        public AudioFileSnd(System.IO.Stream stream, System.IO.FileAccess fileAccess, AudioFileInfo newFileInfo)
            : base(stream, fileAccess, newFileInfo, new MultichannelBehaviour())
        {

        }

        public AudioFileSnd(System.IO.Stream stream, System.IO.FileAccess fileAccess)
            : base(stream, fileAccess, new MultichannelBehaviour())
        {

        }


        void DisposeManagedResources() { }

        [return: MarshalAs(UnmanagedType.U1)]
		public sealed override bool ValidateAudioFileInfo()
		{
			return true;
		}
    
                
		/// <summary>
		/// Returns false for any stream without reading it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsStreamOfAudioFileType( System.IO.Stream stream )
		{
			return false;
		}
                
                
		public sealed override AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
		{
			return null;
		}
                
        public sealed override void SetMetadataUsingGenericMetadataFormat( AudioFileMetadataFormat genericMetadataFormat )
		{
		}

		public override bool CanAppend {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		public override bool CanSeek {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		
		/// <summary>
		/// These empty overrides leave the base's metadata load and save steps with nothing to do
		/// for this type.
		/// </summary>
		protected sealed override void LoadMetadata()
		{
            
		}
        
        protected sealed override void SaveMetadataFileStart()
		{
			
		}
                
        protected sealed override void SaveMetadataFileEnd()
		{
			
		}

		/// <summary>
		/// Disposes its own empty managed state first, then always disposes the base in finally.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
                    DisposeManagedResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}

}
