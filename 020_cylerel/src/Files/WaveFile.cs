using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace cylerel.Files
{
    /// <summary>
    /// A wave file format class that exposes wave file reading and writing methods.  The class is designed
    /// to be used for any stage of processing.  The read and write methods return a result object to flag
    /// errors for failures.  No specific exceptions are used.
    /// </summary>
    public sealed class WaveFile : ISoundFile, ICloneable
    {

        /// <summary>
        /// NoRead means no audio has been loaded. ReadAll means the whole file was read, and
        /// ReadBlock means a frame range was read.
        /// </summary>
        public enum LastRead { NoRead, ReadAll, ReadBlock };


        // wave file class data members
        private string m_fileName = "";
        private UInt32 m_sampleRate = 0;
        private UInt16 m_bitDepth = 0;
        private UInt16 m_channels = 0;
        /// <summary>
        /// Sixty is kept as the root key when the file has no smpl chunk.
        /// </summary>
        private Byte m_rootKey = 60;
        private UInt32 m_bytes = 0;
        private UInt32 m_offset = 0;
        // data members for the number of final produced samples or frames
        private UInt32 m_numSamples = 0;
        private UInt32 m_numFrames = 0;
        // number of loops in the wave fle
        private UInt32 m_numLoops = 0;
        // data members for the tracking which files are available in the object
        private LastRead m_lastRead = LastRead.NoRead;
        private UInt32 m_numSamplesInBlock = 0;
        private UInt32 m_numFramesInBlock = 0;
        private bool m_bHeaderRead = false;
        private float[] m_data = null;
        private bool m_bHasMetadata = false;
        private UInt32 m_metadataOffset = 0;
        private UInt32 m_metadataSize = 0;



        /// <summary>
        /// Class constructor. Sets the file name used.
        /// </summary>
        /// <param name="fileName">The full file name of the wave file.</param>
        public WaveFile(string fileName)
        {
            m_fileName = fileName;
            m_bHeaderRead = false;
        }


        /// <summary>
        /// Class constructor. Builds a mono 16 bit object from a signal.
        /// </summary>
        /// <param name="signal">The signal holding the audio data and sample rate.</param>
        public WaveFile(Signal signal)
        {
            // only one channel is used.
            //
            // file metadata
            m_bHasMetadata = false;
            m_bHeaderRead = true;
            m_data = signal.Data;
            m_bitDepth = 16;
            // Bytes counts the float array at four bytes per value, not at the recorded 16-bit
            // depth.
            m_bytes = (UInt32)(m_data.Length * 4);
            m_fileName = "";
            m_numFrames = (UInt32)m_data.Length;
            m_numSamples = (UInt32)m_data.Length;
            m_sampleRate = (UInt32)signal.SampleRate;
            m_rootKey = 60;
            m_channels = 1;
        }


        /// <summary>
        /// Class destructor function.
        /// </summary>
        ~WaveFile()
        {
        }


        public float[] Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Get the number of audio samples in the object.
        /// </summary>
        public UInt32 Samples
        {
            get { return m_numSamples; }
        }

        /// <summary>
        /// Get the number of audio frames in the object.  A frame is a collection of
        /// multiple channels of samples.
        /// </summary>
        public UInt32 Frames
        {
            get { return m_numFrames; }
        }

        /// <summary>
        /// Get the number of bytes of audio in the data struct.
        /// </summary>
        public UInt32 Bytes
        {
            get { return m_bytes; }
        }

        /// <summary>
        /// Get property for the number of audio channels.  Can be used after reading a file
        /// or setting the data array.
        /// </summary>
        public UInt16 Channels
        {
            get { return m_channels; }
        }

        /// <summary>
        /// Get property for the file sample rate.  Can be used after a read.
        /// </summary>
        public UInt32 SampleRate
        {
            get { return m_sampleRate; }
        }

        /// <summary>
        /// Get the file bit depth.  Returns the depth of the data in the file, typically
        /// because the object did a read.
        /// </summary>
        public UInt16 BitDepth
        {
            get { return m_bitDepth; }
        }

        /// <summary>
        /// Get the root key in a wave file. Only used when the sounds are in instrument banks.
        /// </summary>
        /// <returns></returns>
        public byte RootKey
        {
            get { return m_rootKey; }
        }

        /// <summary>
        /// Get the number of loops in a wave file.
        /// </summary>
        /// <returns></returns>
        public UInt32 NumLoops
        {
            get { return m_numLoops; }
        }

        /// <summary>
        /// Get the type of the last read.
        /// </summary>
        public LastRead LastReadType
        {
            get { return m_lastRead; }
        }

        /// <summary>
        /// Get the number of samples in the data struct after a block read. Will be the same as the 
        /// number of samples for the file if a read all.
        /// </summary>
        public UInt32 SamplesInBlock
        {
            get { return m_numSamplesInBlock; }
        }

        /// <summary>
        /// Get the number of frames in the data struct after a block read.  Will be the same as the
        /// number of frames for the file after a read all.
        /// </summary>
        public UInt32 FramesInBlock
        {
            get { return m_numFramesInBlock; }
        }

        /// <summary>
        /// Returns whether a file has metadata.  Initailly used to find C4 database information
        /// for sounds.
        /// </summary>
        public bool HasMetadata
        {
            get { return m_bHasMetadata; }
        }

        public UInt32 MetadadataOffset
        {
            get { return m_metadataOffset; }
        }

        public UInt32 MetadataSize
        {
            get { return m_metadataSize; }
        }


        /// <summary>
        /// Method to make a clone of the file object.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // This is a shallow copy, so the clone and the original share the same data array.
            return this.MemberwiseClone();
        }


        /// <summary>
        /// Method to return the name of the file.
        /// </summary>
        /// <returns></returns>
        public string GetFileName()
        {
            return m_fileName;
        }


        /// <summary>
        /// Method to return the audio format of the file.
        /// </summary>
        /// <returns></returns>
        public string GetFormatDescription()
        {
            string s = "";

            // An empty string is returned until a header has been read or the object was built
            // from a signal.
            if (!m_bHeaderRead)
                return s;

            // read header gets the file name sample rate, bit depth, and number of channels
            s = Path.GetFileName(m_fileName);
            s = s + ": " + m_bitDepth.ToString() + "-bit,";
            if (m_channels == 1)
                s += " mono,";
            else if (m_channels == 2)
                s += " stereo,";
            else
                s = s + " " + m_channels.ToString() + " channels,";
            s = s + " " + m_sampleRate.ToString() + " Hz,";

            // calculate the duration
            float duration = ((float)m_numFrames / (float)m_sampleRate);
            // Duration is frames over sample rate. 88200 frames at 44100 Hz give 2.000 seconds.
            s = s + " " + duration.ToString("N3") + " seconds";

            return s;
        }

        /// <summary>
        /// Method used to read the header and then the data of a file.
        /// </summary>
        /// <returns>Success or an error as defined in Result.</returns>
        public Result ReadAll()
        {
            Result res = ReadHeader();
            if (res == Result.Success)
            {
                res = ReadData();
            }
            return res;
        }

        /// <summary>
        /// Method used to read the header of a file.  This will open the file, read the header, and close
        /// the file.  After return of this function, the method ReadData will return the audio data from
        /// the file.  After return of this function, the methods Samples, Frames, Bytes, SampleRate, Channels,
        /// and BitDepth will be valid for querrying.
        /// The file must start with a "RIFF" chunk id followed by a "WAVE" form type.
        /// </summary>
        /// <returns>Success or an error as defined in Result.</returns>
        public Result ReadHeader()
        {
            // clear the header_read flag 
            m_bHeaderRead = false;

            // check if the file exists
            if (File.Exists(m_fileName) == false)
                return Result.FileDoesNotExist;

            // open the file To read
            FileStream iStream = null;
            try
            {
                iStream = new FileStream(m_fileName, FileMode.Open, FileAccess.Read);
            }
            catch
            {
                return Result.CanNotOpenFile;
            }

            BinaryReader reader = null;
            try
            {
                reader = new BinaryReader(iStream);
            }
            catch
            {
                return Result.CanNotOpenFile;
            }

            // position the stream on riff  (4 bytes)
            string riffType = new string(reader.ReadChars(4));
            if (riffType != "RIFF")
            {
                reader.Close();
                iStream.Close();
                return Result.WrongFileType;
            }

            // read the total length of the file
            UInt32 chunkSize = reader.ReadUInt32();

            // position on wave  (4 bytes)
            string waveType = new string(reader.ReadChars(4));
            if (waveType.ToString() != "WAVE")
            {
                reader.Close();
                iStream.Close();
                return Result.WrongFileType;
            }

            // position on the rest - there are fmt and data
            UInt32 chunkStart = 4;
            // chunkStart begins at 4 because the RIFF size already counts the 4-byte WAVE form
            // type read above.
            UInt32 subChunkLength = 0;
            bool bIdentified = false;

            // adjust for all wav as odd number of bytes 
            if ((chunkSize & 1) != 0) chunkSize--;

            // loop through all of the subchunks of the file looking for header
            while (chunkStart < chunkSize &&
                reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
            {
                // read the cunk type
                waveType = new string(reader.ReadChars(4));
                subChunkLength = reader.ReadUInt32();

                bIdentified = false;

                // have found a format chunk
                if (waveType == "fmt ")
                {
                    // skip the audio format
                    reader.BaseStream.Seek(2, SeekOrigin.Current);

                    // read the rest 
                    m_channels = reader.ReadUInt16();
                    m_sampleRate = reader.ReadUInt32();

                    // skip over something we are not verifying
                    reader.BaseStream.Seek(4, SeekOrigin.Current);

                    // skip the block align and read the bit depth
                    reader.BaseStream.Seek(2, SeekOrigin.Current);
                    // Before this, the byte rate (4 bytes) and block align (2 bytes) are skipped,
                    // leaving the first 16 bytes of the fmt body consumed.
                    m_bitDepth = reader.ReadUInt16();

                    // skip over anything beyond the first 16 bytes
                    if (subChunkLength > 16)
                        reader.BaseStream.Seek(subChunkLength - 16, SeekOrigin.Current);

                    bIdentified = true;

                    // verify that another file format has not been asked for
                    if ((m_bitDepth != 16 && m_bitDepth != 8 && m_bitDepth != 24 && m_bitDepth != 32) ||
                        m_channels == 0)
                    {
                        // Only integer depths of 8, 16, 24 or 32 bits and at least one channel are
                        // accepted. Any other depth ends the parse at once.
                        reader.Close();
                        iStream.Close();
                        return Result.UnsupportedFormat;
                    }
                }

                else if (waveType == "data")
                {
                    // the data length can not exceed what remains in the file
                    m_bytes = (UInt32)Math.Min((long)subChunkLength,
                        reader.BaseStream.Length - reader.BaseStream.Position);
                    // This records the position just past the data chunk's id and size, which is
                    // the first audio byte. ReadData seeks here, so the header can be parsed
                    // without keeping the stream open.
                    m_offset = (UInt32)reader.BaseStream.Seek(0, SeekOrigin.Current);
                    // for written out wav with an odd number of data bytes, the file writes a 
                    // dummy byte at the end of the file.  need to seek past this for riff to 
                    // identify the next chunk.
                    if ((subChunkLength & 1) != 0) subChunkLength++;
                    reader.BaseStream.Seek(subChunkLength, SeekOrigin.Current);
                    bIdentified = true;
                }

                else if (waveType == "smpl")
                {
                    // pad odd chunk lengths
                    if ((subChunkLength & 1) != 0) subChunkLength++;

                    // Skip three 32-bit fields to reach the MIDI unity note. It is stored as 32
                    // bits and only the low byte is kept as the root key.
                    reader.BaseStream.Seek(12, SeekOrigin.Current);
                    m_rootKey = (byte)reader.ReadUInt32();

                    reader.BaseStream.Seek(12, SeekOrigin.Current);

                    // number of sample loops
                    m_numLoops = reader.ReadUInt32();
                    // Thirty-two bytes of the chunk have now been consumed: 12 skipped, the root
                    // key, 12 skipped, and the loop count. The rest, including loop records and
                    // the pad byte, is skipped so the next read starts on a chunk id.
                    reader.BaseStream.Seek(subChunkLength - 32, SeekOrigin.Current);

                    bIdentified = true;
                }

                else if (waveType == "afex")
                {
                    // have a file with private metadata
                    if ((subChunkLength & 1) != 0) subChunkLength++;

                    m_bHasMetadata = true;
                    // The metadata offset points back at the chunk id, and its size includes the
                    // 8-byte header and any pad byte, so the whole chunk can be copied as one
                    // block.
                    m_metadataOffset = (UInt32)(reader.BaseStream.Position - 8);
                    m_metadataSize = subChunkLength + 8;
                    reader.BaseStream.Seek(subChunkLength, SeekOrigin.Current);
                    bIdentified = true;
                }

                // if is wasn't an identified subchunk, skip it.  
                // this ensures that the offsets will always be at the start of the next subchunk
                if (!bIdentified)
                {
                    if ((subChunkLength & 1) != 0) subChunkLength++;
                    reader.BaseStream.Seek(subChunkLength, SeekOrigin.Current);
                }

                // update where the read pointer has been moved
                chunkStart += subChunkLength + 8;
            }

            // a format chunk with a usable layout is required
            if (m_channels == 0 || m_bitDepth == 0)
            {
                // A usable fmt chunk must have been found. A file with only a data chunk stops
                // here rather than dividing by a zero depth or channel count below.
                reader.Close();
                iStream.Close();
                return Result.UnsupportedFormat;
            }

            // Integer division by bytes per sample. For example, 4000 data bytes at 16 bits give
            // 2000 samples, and with 2 channels 1000 frames.
            m_numSamples = (UInt32)(m_bytes / (m_bitDepth / 8));
            m_numFrames = m_numSamples / m_channels;

            // close the stream and the reader
            reader.Close();
            iStream.Close();

            // set the header read flag
            m_bHeaderRead = true;

            // success
            return Result.Success;
        }


        /// <summary>
        /// Method used to read the all the data of a file.  Supported bit depths are 8, 16, 24 and
        /// 32 bit.  All channels are averaged into a single float channel.
        /// The resultant data is stored in the data member of this object.  This function must be
        /// serially preceeded by reading the header, which sets important data members of this object.
        /// Upon return of this function, the methods Samples, Frames, Channels, and SampleRate will be 
        /// available to describe the data in the data member.
        /// </summary>   
        /// <returns>Success or an error as defined in Result.</returns>
        public Result ReadData()
        {
            // Offset 0 with size -1 selects the full-file path in the overload.
            return ReadData(0, -1);
        }


        /// <summary>
        /// Method used to read all or part of the data from the file.  The parameters specify the starting
        /// offset and the number of frames to be read, or leaving size at the default of -1 will read
        /// all the samples in the file.  Supported bit depths are 8, 16, 24 and 32 bit.  All channels
        /// are averaged into a single float channel stored in the data member of this object.
        /// This function must be serially preceeded by reading the header,
        /// which sets important data members of this object.
        /// Upon return of this function, the methods Samples, Frames, and SampleRate will be available 
        /// to describe the data in the data member, and the parameters of Channels and BitDepth can be used.
        /// </summary>   
        /// <param name="offset">The frame offset into the data to start the read.</param>
        /// <param name="size">The number of frames to read.  If -1, will read all.</param>
        /// <returns>Success or an error as defined in Result.</returns>
        public Result ReadData(
            UInt32 offset,
            int size)
        {
            if (m_bHeaderRead == false)
                return Result.HeaderNotRead;

            if (File.Exists(m_fileName) == false)
                return Result.FileDoesNotExist;

            // open the file To read
            FileStream iStream = null;
            try
            {
                iStream = new FileStream(m_fileName, FileMode.Open, FileAccess.Read);
            }
            catch
            {
                return Result.CanNotOpenFile;
            }

            // get a Reader To use For reading
            BinaryReader reader = null;
            try
            {
                reader = new BinaryReader(iStream);
            }
            catch
            {
                return Result.CanNotOpenFile;
            }

            // various data sizes and lengths
            UInt32 readBytes, readFrames, readSamples;

            if (offset == 0 && size == -1)
            {
                readBytes = m_bytes;
                m_lastRead = LastRead.ReadAll;
                readFrames = m_numFrames;
                readSamples = m_numSamples;
            }
            else
            {
                // Converts a frame count to bytes. For example, 100 frames of 16-bit stereo give
                // 100 * 2 * 16 / 8 = 400 bytes.
                readBytes = (UInt32)(size * m_channels * m_bitDepth / 8);
                m_lastRead = LastRead.ReadBlock;
                readFrames = (UInt32)size;
                readSamples = (UInt32)(size * m_channels);
            }

            // get the file lengths
            m_numFramesInBlock = readFrames;
            m_numSamplesInBlock = readSamples;

            // position the file read
            reader.BaseStream.Seek(m_offset, SeekOrigin.Begin);
            // The offset is given in frames and is converted to bytes past the start of the audio.
            reader.BaseStream.Seek(offset * m_channels * m_bitDepth / 8, SeekOrigin.Current);

            // read the file data as bytes
            byte[] buffer;
            try
            {
                buffer = reader.ReadBytes((int)readBytes);
                // A read that runs past the end of the file returns fewer bytes. The counts shrink
                // to what arrived, so the conversion loops never index past the buffer.
                if (buffer.Length != readBytes)
                {
                    readFrames = (UInt32)(buffer.Length / m_channels / (m_bitDepth / 8));
                    readSamples = (UInt32)(buffer.Length / (m_bitDepth / 8));
                    m_numFramesInBlock = readFrames;
                    m_numSamplesInBlock = readSamples;
                }
            }
            catch
            {
                reader.Close();
                iStream.Close();
                return Result.CanNotReadData;
            }

            // Close the reader and underlying file.
            reader.Close();
            iStream.Close();

            // now convert the data into the final output format, 32 bit floating point,
            // averaging all channels into one.
            m_data = new float[readFrames];

            // The output holds one averaged value per frame, whatever the channel count.
            if (m_bitDepth == 8)
            {
                for (int i = 0; i < readFrames; i++)
                {
                    float ave = 0;
                    for (int ch = 0; ch < m_channels; ch++)
                    {
                        Int16 v;
                        // 8-bit samples are unsigned with silence at 128. Recentering and shifting
                        // into the 16-bit range lets the same divisor as 16-bit apply. 255 gives
                        // 32512, about 0.992, and 0 gives -32768, which is -1.0.
                        v = (Int16)((buffer[i * m_channels + ch] - 128) << 8);
                        ave += v;
                    }
                    // Dividing by 32768 times the channel count averages the channels and
                    // normalizes to [-1, 1) in one step.
                    m_data[i] = ave / (32768F * m_channels);
                }
            }

            if (m_bitDepth == 16)
            {
                for (int i = 0; i < readFrames; i++)
                {
                    float ave = 0;
                    for (int ch = 0; ch < m_channels; ch++)
                    {
                        int n = 2 * (i * m_channels + ch);
                        // Samples are little-endian with the low byte first. Casting the shifted
                        // high byte to Int16 carries the sign, so bytes 00 80 give -32768 and then
                        // -1.0.
                        Int16 v = buffer[n];
                        // this operation fills the low byte with zeros and
                        // the high byte with the 1st 8 bits of audio using the upper byte
                        v += (Int16)(buffer[n + 1] << 8);
                        ave += v;
                    }
                    m_data[i] = ave / (32768F * m_channels);
                }
            }

            if (m_bitDepth == 24)
            {
                for (int i = 0; i < readFrames; i++)
                {
                    float ave = 0;
                    for (int ch = 0; ch < m_channels; ch++)
                    {
                        int n = 3 * (i * m_channels + ch);
                        // Each 24-bit sample is placed in the top three bytes of a 32-bit word, so
                        // its sign bit lands in bit 31 and the cast to Int32 keeps the sign.
                        // Dividing by 2^31 then normalizes. Bytes 00 00 80 give 0x80000000, which
                        // maps to -1.0.
                        UInt32 v = (UInt32)buffer[n] << 8;
                        v += (UInt32)buffer[n + 1] << 16;
                        v += (UInt32)buffer[n + 2] << 24;
                        ave += ((Int32)v / 2147483648F);
                    }
                    m_data[i] = ave / m_channels;
                }
            }

            if (m_bitDepth == 32)
            {
                for (int i = 0; i < readFrames; i++)
                {
                    float ave = 0;
                    for (int ch = 0; ch < m_channels; ch++)
                    {
                        int n = 4 * (i * m_channels + ch);
                        UInt32 v = buffer[n];
                        v += (UInt32)buffer[n + 1] << 8;
                        v += (UInt32)buffer[n + 2] << 16;
                        v += (UInt32)buffer[n + 3] << 24;
                        ave += ((Int32)v / 2147483648F);
                    }
                    m_data[i] = ave / m_channels;
                }
            }

            // After the mixdown each frame is a single value, so the sample counts now equal the
            // frame counts.
            m_numSamples = m_numFrames;
            m_numSamplesInBlock = m_numFramesInBlock;

            return Result.Success;
        }


        /// <summary>
        /// Method to write a wave file to the hard drive.  The file name is the name that is passed to
        /// the method.  The audio data of the object is untouched.  Only mono output supported.
        /// </summary>
        /// <param name="fileName">The file name, full path specified.</param>
        /// <param name="bitDepth">The bit depth that the file will be written as.</param>
        /// <returns>Success or an error as defined in Result.</returns>
        public Result Write(
            string fileName,
            UInt16 bitDepth)
        {
            // verify some stuff
            if (bitDepth != 8 && bitDepth != 16 && bitDepth != 24 && bitDepth != 32)
                return Result.UnsupportedFormat;
            if (m_data == null)
                return Result.NoData;

            // open the file to write
            FileStream oStream = null;
            try
            {
                oStream = new FileStream(fileName, FileMode.Create);
            }
            catch
            {
                return Result.CanNotCreateFile;
            }

            // get a writer to use for writing
            BinaryWriter writer = null;
            try
            {
                writer = new BinaryWriter(oStream);
            }
            catch
            {
                oStream.Close();
                return Result.CanNotCreateFile;
            }

            // Set up file with RIFF chunk info.
            char[] ChunkRiff = { 'R', 'I', 'F', 'F' };
            char[] ChunkType = { 'W', 'A', 'V', 'E' };
            char[] ChunkFmt = { 'f', 'm', 't', ' ' };
            char[] ChunkData = { 'd', 'a', 't', 'a' };

            // The data holds one (mixed-down) value per frame, so the file is mono: a frame is
            // one sample; mono 24-bit gives 3 bytes.
            UInt32 bytesMono = (UInt32)(bitDepth / 8);
            UInt32 frames = (UInt32)m_data.Length;

            // write to the file
            // A canonical format pcm file
            writer.Write(ChunkRiff);
            // The RIFF size is the data bytes plus 36: 4 for WAVE, 8 for the fmt header, 16 for
            // the fmt body, and 8 for the data header.
            writer.Write(frames * bytesMono + 36);
            writer.Write(ChunkType);
            writer.Write(ChunkFmt);
            writer.Write((UInt32)16);
            // Format tag 1 marks integer PCM, and the fmt body is the 16-byte form with no
            // extension.
            writer.Write((UInt16)1);
            writer.Write((UInt16)1);
            writer.Write(m_sampleRate);
            // Byte rate is sample rate times block align. For 44100 Hz mono 16-bit that is 88200.
            writer.Write(m_sampleRate * bytesMono);
            writer.Write((UInt16)bytesMono);
            writer.Write(bitDepth);
            writer.Write(ChunkData);
            writer.Write(frames * bytesMono);

            // write out the data in the proper bit depth format
            for (int i = 0; i < m_data.Length; i++)
            {
                switch (bitDepth)
                {
                    case 8:
                        // This maps [-1, 1] onto 0..255, with 0.5 added so truncation rounds. -1
                        // gives 0, 0 gives 128, and 1 gives 255.
                        writer.Write((byte)(0.5f + 127.5f * (1.0f + m_data[i])));
                        break;
                    case 16:
                        // Data is expected within [-1, 1]. 1.0 becomes 32767 and -1.0 becomes
                        // -32768.
                        writer.Write((Int16)(-0.5f + 32767.5f * m_data[i]));
                        break;
                    case 24:
                        Int32 ts = (Int32)(-0.5f + 8388480F * (m_data[i]));
                        // Only the low three bytes of the scaled value are written, least
                        // significant first, and two's complement keeps the sign in the top byte.
                        writer.Write((byte)(ts & 0x000000FF));
                        writer.Write((byte)((ts & 0x0000FF00) >> 8));
                        writer.Write((byte)((ts & 0x00FF0000) >> 16));
                        break;
                    case 32:
                        // 32-bit integer PCM, as the format tag says and ReadData reads it.
                        writer.Write((Int32)(-0.5 + 2147483647.5 * m_data[i]));
                        break;
                }
            }

            // Close the output file.
            writer.Close();
            oStream.Close();

            return Result.Success;
        }


        /// <summary>
        /// Method to return an individual audio channel of a wave object. The float array is created 
        /// passed back.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public float[] GetChannelData(int channel)
        {
            // The channel check runs only in debug builds.
            System.Diagnostics.Debug.Assert(
                channel < m_channels, 
                "The wave file does not have that many channels.");
            int len = m_data.Length;
            float[] rv = new float[len];
            for (int i = 0; i < len; i++)
            {
                rv[i] = m_data[i];
            }
            return rv;
        }


        /// <summary>
        /// Method to add marker and region chunks to a Wave file.  A cue chunk holds the start of each
        /// region in audio samples, the adtl list holds the length and the label of each region.
        /// </summary>
        /// <param name="fileName">Name of file to add regions to.</param>
        /// <param name="regions">List of labelled regions.</param>
        /// <returns>
        /// True on success.
        /// </returns>
        public static bool AddRegions(
            string fileName, 
            List<Segment<object>> regions)
        {
            // The header is parsed only to confirm the file is a readable wave file before chunks
            // are appended to its end.
            WaveFile wave = new WaveFile(fileName);
            // first verify that this is a wave file
            if (wave.ReadHeader() != Result.Success)
                return false;

            // mess with the file stream manually
            FileStream fs = new FileStream(fileName, FileMode.Open);
            // RIFF fields are little-endian, so all appended values are written in that order.
            LittleEndianBitConverter c = new LittleEndianBitConverter();
            EndianBinaryWriter w = new EndianBinaryWriter(c, fs);

            // move on to adding regions and labels
            w.Seek(0, SeekOrigin.End);

            // write cue chunk
            char[] ChunkCue = { 'c', 'u', 'e', ' ' };
            char[] ChunkData = { 'd', 'a', 't', 'a' };

            // cue ID 4 + (nCues * 24)
            w.Write(ChunkCue);
            // The cue chunk size is a 4-byte count plus 24 bytes per cue point. Each point is six
            // 4-byte fields: id, position, chunk id, chunk start, block start and sample offset.
            w.Write((uint)(4 + (regions.Count * 24)));

            // write number of cues
            // write cues
            // "data" for cue chunk type, 0 for chunk start, 0 for block start
            // sample byte offset
            w.Write((uint)regions.Count);
            uint iCue = 0;
            foreach (Segment<Object> r in regions)
            {
                // The cue id and position are both the region's index. The ltxt and labl records
                // below refer to each cue by the same index, so the three loops must stay in the
                // same order.
                w.Write((uint)iCue);
                w.Write(iCue);
                w.Write(ChunkData);
                w.Write((uint)0);
                w.Write((uint)0);
                uint startOffset = r.StartOffset;
                // The sample offset is the region start in samples within the data chunk.
                w.Write((uint)startOffset);
                // Start/End offset; sample number of start/end in waveform chunk data
                iCue++;
            }

            // write list chunk
            char[] ChunkList = { 'L', 'I', 'S', 'T' };
            char[] ChunkAdTl = { 'a', 'd', 't', 'l' };

            w.Write(ChunkList);
            // This saves the position of the LIST size field so it can be patched once the
            // sub-chunks are written.
            UInt32 chunkStart = (UInt32)w.BaseStream.Position;
            // this is a placeholder for the units remaining in the chunk
            w.Write((uint)0);
            w.Write(ChunkAdTl);

            
            // write ltxt
            // chunk id, size of chunk, ID, length, 'rgn ', country, language, dialect, code page
            // ID referes to marker number
            char[] ChunkLtxt = { 'l', 't', 'x', 't' };
            char[] Chunkrgn = { 'r', 'g', 'n', ' ' };
            iCue = 0;
            foreach (Segment<Object> r in regions)
            {
                w.Write(ChunkLtxt);
                // The ltxt body is 20 bytes: cue id, sample length and purpose id at 4 bytes each,
                // then country, language, dialect and code page at 2 bytes each.
                w.Write((uint)20);
                w.Write(iCue++);
                // Region length in samples. A region from 1000 to 1500 gives 500.
                w.Write(r.EndOffset - r.StartOffset);
                w.Write(Chunkrgn);
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write((ushort)0);
            }

            // write labl
            // chunk id, size of chunk, ID, ZSTR
            // ID referes to marker number
            // all chunks are spaced an EVEN number of bytes apart.
            char[] ChunkLabl = { 'l', 'a', 'b', 'l' };
            iCue = 0;
            foreach (Segment<Object> r in regions)
            {
                w.Write(ChunkLabl);
                // this includes a z00 string, which must end with 2bit aligned
                w.Write(r.Label.Length + 1 + 4);
                w.Write(iCue++);
                w.WriteZString(r.Label);
                // this is a two byte alignment
                if ((r.Label.Length + 1) % 2 != 0) w.Write((byte)0);
            }

            // now write the length remaining in the chunk
            uint bytesOfList = (uint)w.BaseStream.Position - chunkStart - 4;
            // The patched size counts from the adtl type onward, excluding the size field itself.
            w.Seek((int)chunkStart, SeekOrigin.Begin);
            w.Write(bytesOfList);

            // write RIFF chunk
            w.Seek(4, SeekOrigin.Begin);
            // The RIFF size is rewritten as the new file length minus its own 8-byte id and size,
            // since chunks were appended after the original end.
            w.Write((uint)(w.BaseStream.Length - 8));

            // close up streams
            w.Close();
            fs.Close();
            return true;
        }


        /// <summary>
        /// A diagnostic function.
        /// </summary>
        private void DumpHeader()
        {
            System.Diagnostics.Debug.Print(
                "WaveFile      = " + m_fileName);
            System.Diagnostics.Debug.Print(
                "resolution    = " + m_bitDepth.ToString());
            System.Diagnostics.Debug.Print(
                "channels      = " + m_channels.ToString());
            System.Diagnostics.Debug.Print(
                "sample rate   = " + m_sampleRate.ToString());
            System.Diagnostics.Debug.Print(
                "root key      = " + m_rootKey.ToString());
            System.Diagnostics.Debug.Print(
                "data bytes    = " + m_bytes.ToString());
            System.Diagnostics.Debug.Print(
                "data offset   = " + m_offset.ToString());
            System.Diagnostics.Debug.Print(
                "samples       = " + m_numSamples.ToString());
            System.Diagnostics.Debug.Print(
                "sample frames = " + m_numFrames.ToString());
        }


    }
}
