/*
 * Loads PCM WAVE files into a float buffer and writes a float buffer back out as a PCM WAVE file.
 * An instance built from a file name first runs ReadHeader, which walks the RIFF chunks to record
 * the format, where the sample bytes start, how many there are, and sampler and metadata details.
 * ReadData then reopens the file, reads all or part of the samples, and averages each frame's
 * channels into one float in roughly the -1 to 1 range. ReadAll runs the two in order, and
 * ReadData refuses to run until a header read has succeeded. Write takes either that mixed-down
 * buffer or the interleaved buffer given to the second constructor, and picks the channel count by
 * comparing the sample and frame counts.
 */
using System;
using System.IO;

namespace zenroVik
{
	/// <summary>
	/// Summary description for WaveFile.
	/// </summary>
	public sealed class WaveFile
	{
		// types
		public enum Result
		{
			/// <summary>
			/// Status codes returned by the read and write methods in place of exceptions.
			/// </summary>
			FileDoesNotExist, CanNotOpenFile, CanNotCreateFile, 
			WrongFileType, UnsupportedFormat, HeaderNotRead, 
			CanNotReadData, NoData, Success
		};

		/// <summary>
		/// Records whether the latest ReadData call took the whole data chunk or a block of frames;
		/// stays NoRead until ReadData runs.
		/// </summary>
		public enum LastRead
		{
			NoRead, ReadAll, ReadBlock
		}
		
		// member fields
		private string m_fileName = "";

		/// <summary>
		/// Kept as 60 unless ReadHeader finds an smpl chunk of at least 32 bytes.
		/// </summary>
		private byte m_rootKey = 60;
		
		private uint m_sampleRate;
		private ushort m_bitDepth;
		private ushort m_channels;
		/// <summary>
		/// Size in bytes of the data chunk, cut down by ReadHeader to what the file really holds
		/// past m_offset.
		/// </summary>
		private uint m_bytes;
		/// <summary>
		/// Absolute file position of the first sample byte, just after the data chunk header.
		/// </summary>
		private uint m_offset;
		
		/// <summary>
		/// After ReadData this is set equal to m_numFrames, since the buffer then holds one value
		/// per frame; Write relies on that match to choose mono output.
		/// </summary>
		private uint m_numSamples;
		private uint m_numFrames;

		private uint m_numLoops;

		private LastRead m_lastRead;
		/// <summary>
		/// Counts for the most recent ReadData, reduced when the file ends before the requested
		/// bytes.
		/// </summary>
		private uint m_numSamplesInBlock;
		private uint m_numFramesInBlock;
		
		private bool m_bHeaderRead;
			
		/// <summary>
		/// Interleaved samples when built by the second constructor; one channel-averaged value per
		/// frame after ReadData.
		/// </summary>
		private float[] m_data;

		// Metadata
		private bool m_bHasMetadata;
		/// <summary>
		/// Position of the afex chunk's 8-byte header, and the chunk's padded size including that
		/// header.
		/// </summary>
		private uint m_metadataOffset;
		private uint m_metadataSize;

		// constructor
		public WaveFile(string fileName)
		{
			m_fileName = fileName;
			m_bHeaderRead = false;
        }

        // A file to write from interleaved samples; offset is the first frame of data to write.
        public WaveFile(float[] data, uint sampleRate, ushort channels, int offset)
        {
            // offset counts frames, so it is multiplied by channels to skip whole interleaved
            // frames; e.g. 10 values, 2 channels and offset 1 give an 8-value buffer copied from
            // index 2, holding 4 frames.
            m_data = new float[data.Length - offset * channels];
            Array.Copy(data, offset * channels, m_data, 0, m_data.Length);
            m_sampleRate = sampleRate;
            m_channels = channels;
            m_numSamples = (uint)m_data.Length;
            // The bit depth and the header flag stay unset here; Write takes its bit depth as a
            // parameter instead.
            m_numFrames = m_numSamples / channels;
        }

        // destructor
        ~WaveFile()
        {
		}

		// accessors

		public float[] Data
		{
			get {
				return m_data;
			}
		}

		public uint Samples
		{
			get {
				return m_numSamples;
			}
		}

		public uint Frames
		{
			get {
				return m_numFrames;
			}
		}

		public uint Bytes
		{
			get {
				return m_bytes;
			}
		}

		public ushort Channels
		{
			get {
				return m_channels;
			}
		}

		public uint SampleRate
		{
			get {
				return m_sampleRate;
			}
		}

		public ushort BitDepth
		{
			get {
				return m_bitDepth;
			}
		}
		
		public byte RootKey
		{
			get {
				return m_rootKey;
			}
		}
		
		public uint NumLoops
		{
			get {
				return m_numLoops;
			}
		}
		
		public LastRead LastReadType
		{
			get {
				return m_lastRead;
			}
		}

		public uint SamplesInBlock
		{
			get {
				return m_numSamplesInBlock;
			}
		}

		public uint FramesInBlock
		{
			get {
				return m_numFramesInBlock;
			}
		}

		public bool HasMetadata
		{
			get {
				return m_bHasMetadata;
			}
		}

		public uint MetadadataOffset
		{
			get {
				return m_metadataOffset;
			}
		}

		public uint MetadataSize
		{
			get {
				return m_metadataSize;
			}
		}

		// methods
		
		public Object Clone()
		{
			// Shallow copy: the clone shares the same m_data array, so changes to its elements are
			// seen by both objects.
			return MemberwiseClone();
		}

		public string GetFileName()
		{
			return m_fileName;
		}

		public string GetFormatDescription()
		{
			string description = "";

			// Returns an empty string until ReadHeader has succeeded.
			if(!m_bHeaderRead) {
				return description;
			}

			description = Path.GetFileName(m_fileName);

			description += ": " + m_bitDepth.ToString() + "-bit,";

			if(m_channels == 1) {
				description += " mono,";
			}
			else if(m_channels == 2) {
				description += " stereo,";
			}
			else {
				description += " " + m_channels.ToString() + " channels,";
			}

			description += " " + m_sampleRate.ToString() + " Hz,";

			// Duration is frames over sample rate; e.g. 110250 frames at 44100 Hz gives 2.500
			// seconds.
			float seconds = (float)m_numFrames / (float)m_sampleRate;
			description += " " + seconds.ToString("N3") + " seconds";
			
			return description;
		}

		public Result ReadAll()
		{
			// ReadData needs the header state, so it runs only when ReadHeader succeeds; the first
			// failing code is returned.
			Result res = ReadHeader();
			if(res == Result.Success) {
				res = ReadData();
			}	
			return res;
		}
		
		public Result ReadHeader()
		{
			// check file existence
			m_bHeaderRead = false;

			// The flag was cleared first, so any early return below leaves ReadData blocked.
			if( !File.Exists(m_fileName) ) {
				return Result.FileDoesNotExist;
			}

			// open file
			FileStream ws = null;		
			try {
				ws = new FileStream(m_fileName, FileMode.Open, FileAccess.Read);
			}
			catch {
				return Result.CanNotOpenFile;
			}

			// read chars
			BinaryReader br = null;
			try {
				br = new BinaryReader(ws);
			}
			catch {
				return Result.CanNotOpenFile;
			}

			// read RIFF header

			string chunkID = new string(br.ReadChars(4));
			// The file must open with the four characters RIFF, then a size, then WAVE; anything
			// else is WrongFileType.
			if(chunkID != "RIFF") {
				br.Close();
				ws.Close();
				return Result.WrongFileType;
			}
			uint riffChunkSize = br.ReadUInt32();

			chunkID = new string(br.ReadChars(4));
			if(chunkID.ToString() != "WAVE") {
				br.Close();
				ws.Close();
				return Result.WrongFileType;
			}

			// Starts at 4 because the RIFF size counts the WAVE identifier just read; each chunk
			// then adds its 8-byte header plus its body.
			uint totalBytesRead = 4;
		
			uint subchunkSize = 0;
			bool bKnownChunkType;
			if( (riffChunkSize & 0x1) != 0) {	// check for odd length
				riffChunkSize--;
			}
			// Stops when the RIFF size is used up or fewer than 8 bytes remain for another chunk
			// header, so a truncated file ends the walk instead of reading past the end.
			while(totalBytesRead < riffChunkSize &&
				br.BaseStream.Position + 8 <= br.BaseStream.Length) {
				chunkID = new string(br.ReadChars(4));
				subchunkSize = br.ReadUInt32();
				bKnownChunkType = false;
				switch (chunkID) {

				case "fmt ":	// read format chunk
					// The reads and skips consume the first 16 bytes of the fmt body: format code,
					// channels, sample rate, byte rate, block align and bits per sample; any
					// longer body is skipped.
					br.BaseStream.Seek(2, SeekOrigin.Current);	// skip format code
					m_channels = br.ReadUInt16();
					m_sampleRate = br.ReadUInt32();
					br.BaseStream.Seek(4, SeekOrigin.Current);	// skip ave bytes per sec
					br.BaseStream.Seek(2, SeekOrigin.Current);	// skip block align
					m_bitDepth = br.ReadUInt16();
					if(subchunkSize > 16) {
						br.BaseStream.Seek(subchunkSize - 16, SeekOrigin.Current);	// skip the rest
					}
					bKnownChunkType = true;
					// Only 8, 16, 24 and 32-bit data can be decoded by ReadData, so other depths
					// stop here.
					if( m_bitDepth != 16 && m_bitDepth != 8 &&
						m_bitDepth != 24 && m_bitDepth != 32) {
						br.Close();
						ws.Close();
						return Result.UnsupportedFormat;
					}
					
					break;

				case "data":	// read data chunk info
					m_bytes = subchunkSize;
					// The sample bytes begin at the current position, right after the chunk
					// header; the body is then skipped, padded to even length, so later chunks can
					// still be found.
					m_offset = (uint)br.BaseStream.Seek(0, SeekOrigin.Current);

					// skip the data
					if( (subchunkSize & 0x1) != 0) {	// check for odd length
						subchunkSize++;
					}
					br.BaseStream.Seek(subchunkSize, SeekOrigin.Current);
					bKnownChunkType = true;

					break;

				case "smpl":  // read for loops
					if ( (subchunkSize & 0x1) != 0) {	// check for odd length
						subchunkSize++;
					}					
					// With at least 32 bytes, a 4-byte field at body offset 12 becomes the root
					// key (low byte kept) and one at offset 28 the loop count; those reads end 32
					// bytes in, so the remainder is subchunkSize - 32.
					if (subchunkSize >= 32) {
						// skip to the key object
						br.BaseStream.Seek(12, SeekOrigin.Current);
						m_rootKey = (byte)br.ReadUInt32();
						// next skip to the loop count
						br.BaseStream.Seek(12, SeekOrigin.Current);
						m_numLoops = br.ReadUInt32();

						// jump to end of chunk
						br.BaseStream.Seek(subchunkSize - 32, SeekOrigin.Current);
					}
					else {
						br.BaseStream.Seek(subchunkSize, SeekOrigin.Current);
					}

					bKnownChunkType = true;
					break;
									
				case "afex":
					if ( (subchunkSize & 0x1) != 0) {	// check for odd length
						subchunkSize++;
					}					
					m_bHasMetadata = true;
					// The position is just past the 8-byte header, so subtracting 8 points at the
					// chunk ID, and the size adds those 8 bytes back.
					m_metadataOffset = (uint)br.BaseStream.Position - 8;
					m_metadataSize = subchunkSize + 8;

					// jump to end of chunk
					br.BaseStream.Seek(subchunkSize, SeekOrigin.Current);

					bKnownChunkType = true;
					break;
				}

				// Any other chunk is skipped by its padded size.
				if(!bKnownChunkType) {
					// skip the unknown chunk
					if( (subchunkSize & 0x1) != 0) {	// check for odd length
						subchunkSize++;
					}
					br.BaseStream.Seek(subchunkSize, SeekOrigin.Current);
				}
					
				totalBytesRead += (subchunkSize + 8);  
			}

			// Zero channels or bit depth means no fmt chunk was seen; stopping here also keeps the
			// divisions below from dividing by zero.
			if(m_channels == 0 || m_bitDepth == 0) {
				br.Close();
				ws.Close();
				return Result.UnsupportedFormat;
			}

			// limit the data size to what the file actually holds
			long availableBytes = br.BaseStream.Length - m_offset;
			// If no data chunk was found, m_offset and m_bytes stay 0 and the sample counts become
			// 0; a data size larger than the file is cut to the bytes actually present.
			if(availableBytes < 0) {
				availableBytes = 0;
			}
			if(m_bytes > availableBytes) {
				m_bytes = (uint)availableBytes;
			}

			// calculate numSamples and numFrames
			m_numSamples = (uint)(m_bytes/(m_bitDepth/8));
			m_numFrames = m_numSamples/m_channels;

			br.Close();
			ws.Close();
			
			m_bHeaderRead = true;

			return Result.Success;
		}


		public Result ReadData()
		{
			return ReadData(0, -1);
		}

		// read from the file and place in the data buffer, may perform
		// operations to change samples 
		public Result ReadData(uint offset, int size)
		{
			// not supposed to call this if you don't have a header
			if(!m_bHeaderRead) {
				// m_offset, m_bytes and the format fields are only valid after ReadHeader has
				// succeeded.
				return Result.HeaderNotRead;
			}

			// check file existence
			if( !File.Exists(m_fileName) ) {
				return Result.FileDoesNotExist;
			}

			// open file and read raw bytes
			FileStream ws = null;		
			try {
				ws = new FileStream(m_fileName, FileMode.Open, FileAccess.Read);
			}
			catch {
				return Result.CanNotOpenFile;
			}


			// read chars
			BinaryReader br = null;
			try {
				br = new BinaryReader(ws);
			}
			catch {
				return Result.CanNotOpenFile;
			}


			// state
			uint numBytesToRead;
			uint numFramesToRead;
			uint numSamplesToRead;

			// offset and size count frames; the pair 0 and -1 means the whole chunk.
			if(offset == 0 && size == -1) { // want to read it all
				numBytesToRead = m_bytes;
				m_lastRead = LastRead.ReadAll;
				numFramesToRead = m_numFrames;
				numSamplesToRead = m_numSamples;
			}
			else { // reading just a block
				// E.g. 100 frames of 16-bit stereo is 100*2*16/8 = 400 bytes.
				numBytesToRead = (uint)(size * m_channels * m_bitDepth/8);
				m_lastRead = LastRead.ReadBlock;
				numFramesToRead = (uint)(size);
				numSamplesToRead = (uint)(size * m_channels);
			}

			m_numFramesInBlock = numFramesToRead;
			m_numSamplesInBlock = numSamplesToRead;

			br.BaseStream.Seek(m_offset, SeekOrigin.Begin);
			// Moves past offset whole frames from the start of the sample data.
			br.BaseStream.Seek(offset*m_channels*m_bitDepth/8, SeekOrigin.Current);
			byte[] data;

			try {
				long remaining = br.BaseStream.Length - br.BaseStream.Position;
				if(remaining < 0) {
					remaining = 0;
				}
				// Never asks for more than the file holds; on a short read the counts shrink, e.g.
				// 250 of the 400 bytes above gives 250/2/2 = 62 frames and 125 samples, and the
				// partial frame is dropped.
				data = br.ReadBytes((int)Math.Min((long)numBytesToRead, remaining));
				if(data.Length != numBytesToRead) {
					numFramesToRead = (uint)(data.Length/m_channels/(m_bitDepth/8));
					numSamplesToRead = (uint)(data.Length/(m_bitDepth/8));
					m_numFramesInBlock = numFramesToRead;
					m_numSamplesInBlock = numSamplesToRead;
				}
			}
			catch {
				br.Close();
				ws.Close();
 				return Result.CanNotReadData;
			}
			
			br.Close();
			ws.Close();
			
			// allocate working buffer as float
			m_data = new float[numFramesToRead];

			// Each block below runs only for its bit depth and stores one value per frame: the
			// frame's channels summed, then divided by the channel count and full scale.
			int k;
			float newVal;
			int iCh;
			short shortSample;

			if(m_bitDepth == 8) {
				for(k = 0; k < numFramesToRead; k++) {
					newVal = 0;
					for(iCh = 0; iCh < m_channels; iCh++) {

						// 8-bit samples are unsigned around 128; shifting to 16-bit scale turns
						// 255 into 32512, or about 0.992.
						shortSample = (short)((data[k*m_channels + iCh] - 128) << 8);

						newVal += shortSample;
					}
					m_data[k] = newVal/(32768.0f*m_channels);
				}
			}

			int i;
			float newVal2;
			int iCh2;
			int k2;
			short shortSample2;

			if(m_bitDepth == 16) {
				for(i = 0; i < numFramesToRead; i++) {
					newVal2 = 0;
					for(iCh2 = 0; iCh2 < m_channels; iCh2++) {

						k2 = 2*(i*m_channels + iCh2);

						// Little-endian: the low byte adds as unsigned and the high byte cast to
						// short carries the sign, so bytes 00 80 give -32768, which becomes -1.0.
						shortSample2 = data[k2];
						shortSample2 += (short)(data[k2+1] << 8);
						newVal2 += shortSample2;
					}
					m_data[i] = newVal2/(32768.0f*m_channels);
				}
			}

			int j;
			float newVal3;
			int iCh3;
			int k3;
			uint intSample;

			if(m_bitDepth == 24) {
				for(j = 0; j < numFramesToRead; j++) {
					newVal3 = 0;
					for(iCh3 = 0; iCh3 < m_channels; iCh3++) {

						k3 = 3*(j*m_channels + iCh3);

						// The three bytes fill bits 8 to 31, so the int cast keeps the sign, and
						// dividing by 2^31 gives the -1 to 1 range.
						intSample = (uint)data[k3] << 8;
						intSample += (uint)data[k3 + 1] << 16;
						intSample += (uint)data[k3 + 2] << 24;
						newVal3 += (int)intSample/2147483648.0f;
					}
					m_data[j] = newVal3/m_channels;
				}
			}

			int l;
			float newVal4;
			int iCh4;
			int k4;
			uint intSample2;

			if(m_bitDepth == 32) {
				for(l = 0; l < numFramesToRead; l++) {
					newVal4 = 0;
					for(iCh4 = 0; iCh4 < m_channels; iCh4++) {

						k4 = 4*(l*m_channels + iCh4);

						// A full 32-bit little-endian integer, scaled the same way as the 24-bit
						// case.
						intSample2 = data[k4];
						intSample2 += (uint)data[k4+1] << 8;
						intSample2 += (uint)data[k4+2] << 16;
						intSample2 += (uint)data[k4+3] << 24;
						newVal4 += (int)intSample2/2147483648.0f;
					}
					m_data[l] = newVal4/m_channels;
				}
			}
			// With one value per frame, the sample counts now equal the frame counts; Write reads
			// this match to output mono.
			m_numSamples = m_numFrames;
			m_numSamplesInBlock = m_numFramesInBlock;
			return Result.Success;
		}
		
		// write the contents of the object to a RIFF wav file
		public Result Write(string fileName, ushort bitDepth)
		{
			// Checked before the file is created, so a bad depth leaves no file behind.
			if((bitDepth != 8) && (bitDepth != 16) && 
				(bitDepth != 24) && (bitDepth != 32))
			{
				return Result.UnsupportedFormat;
			}

			// NoData when neither ReadData nor the buffer constructor has filled the buffer.
			if(m_data == null) {
				return Result.NoData;
			}

			// create file
			FileStream ws = null;		
			try {
				ws = new FileStream(fileName, FileMode.Create);
			}
			catch {
				return Result.CanNotCreateFile;
			}


			// write chars
			BinaryWriter bw = null;
			try {
				bw = new BinaryWriter(ws);
			}
			catch {
				ws.Close();
				return Result.CanNotCreateFile;
			}

			char[] RIFF = {'R','I','F','F'};
			char[] WAVE = {'W','A','V','E'};
			char[] fmt  = {'f','m','t',' '};
			char[] data = {'d','a','t','a'};
			
			// number of bytes in a complete frame
			// After ReadData the buffer holds one mixed-down sample per frame.
			ushort channels = m_numSamples == m_numFrames ? (ushort)1 : m_channels;
			uint frameSize = (uint)(channels*(bitDepth/8));

			// RIFF header calculations
			// "total size of WAVE chunk minus field for chunk ID and size, 
			// or equivalently, the total size of all subchunks"
			// 4 + (8 + total size of fmt chunk) + (8 + total size of data chunk)
			// 4 + (8 + 16) + (8 + numFrames*frameSize)

			bw.Write(RIFF);
			// E.g. 1000 mono values at 16 bits: 1000/1*2 = 2000 data bytes, and 2036 in the RIFF
			// size.
			bw.Write((uint)m_data.Length/channels*frameSize + 36);
			bw.Write(WAVE);

			bw.Write(fmt);
			bw.Write((uint)16);
			bw.Write((ushort)1);	// PCM
			bw.Write(channels);
			bw.Write(m_sampleRate);
			// Byte rate and block align follow from frameSize, e.g. 44100 Hz stereo 16-bit gives
			// 176400 and 4.
			bw.Write(m_sampleRate*frameSize);
			bw.Write((ushort)frameSize);
			bw.Write(bitDepth);

			bw.Write(data);
			bw.Write((uint)m_data.Length/channels*frameSize);

			// data
			int i;
			// Every buffer value is written in order, so interleaved input stays interleaved.
			for(i = 0; i < m_data.Length; i++) {
				switch(bitDepth) {
					case 8:
						// 8-bit output is unsigned: -1 maps to 0, 0 to 128 and 1 to 255 after
						// truncation.
						bw.Write( (byte)(0.5f + 127.5f*(m_data[i]+1)) );
						break;
					case 16:
						// Maps -1 to -32768 and 1 to 32767.
						bw.Write( (short)(-0.5f + 32767.5f*m_data[i]) );
						break;
					case 24:
						int sample = (int)(-0.5f + 8388480.0f*m_data[i]);
						// Only the low three bytes of the int are written, low byte first.
						bw.Write( (byte)(sample & 0xff) );
						bw.Write( (byte)((sample >> 8) & 0xff) );
						bw.Write( (byte)((sample >> 16) & 0xff) );
						break;
					case 32:
						bw.Write( (int)(-0.5 + 2147483647.5*m_data[i]) );
						break;
				}
			}

			bw.Close();
			ws.Close();

			return Result.Success;
		}
		
		/// <summary>
		/// Returns a new array holding every element of the buffer, so changes to it do not reach
		/// m_data.
		/// </summary>
		public float[] GetChannelData(int channel)
		{
			int N = m_data.Length;
			float[] data = new float[N];

			for(int i = 0; i < N; i++) {
				data[i] = m_data[i];
			}
			return data;
		}
		
		// private interface
		private void DumpHeader()
		{
		}

	}
}
