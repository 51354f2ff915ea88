/*
 * Moves audio between files and AudioFile objects through the cylerel.Io reader and writer.
 * GetAudioData reads a whole file into one float buffer sized from the header, keeps that header
 * in the shared static fileInfoRead and builds an AudioFile. GetAudioHeader fills the same fields
 * without sample data. PutAudioData picks the output format from the extension, sending .wav to
 * zenroVik.WaveFile and the rest to AudioFileWriter. All three swallow exceptions: the readers
 * then return null and the writer returns false.
 */
using System;
using AudioFileProgress = cylerel.Io.Progress;
using System.IO;

using cylerel.Io;
using System.Linq;

namespace Norvevik
{
	public class AudioUtils
	{
		/// <summary>
		/// Static and shared by every caller: each GetAudioData call that opens a reader overwrites
		/// it, and it keeps that header even when the call returns null.
		/// </summary>
		public static AudioFileInfo fileInfoRead;

		public static AudioFile GetAudioData(string fileName, AudioFileProgress progress, out bool wasCancelled)
		{
			wasCancelled = false;
			FileStream fStream = null;
			AudioFileReader reader = null;
			AudioFile audioFile = null;

			try
			{
				fStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				reader = new AudioFileReader(fStream);
				fileInfoRead = reader.FileInfo;

				uint numFrames = (uint)fileInfoRead.NumFrames;

				// One float per sample across all channels, so 44100 frames of stereo need 88200
				// floats.
				float[] dataRead = new float[numFrames * fileInfoRead.NumChannels];

				// The lambda turns a null progress into a callback that returns false, so the
				// reader never tests for null. The reader sets wasCancelled.
				uint readFrames = reader.Read(ref dataRead, 0, numFrames, (uint readProgress, System.String taskDescriptor) => {return progress != null && progress(readProgress, taskDescriptor);}, out wasCancelled);

				// If zero frames are read, no AudioFile is built and null is returned;
				// wasCancelled may still be true.
				if(readFrames > 0)
				{
					audioFile = new AudioFile();

					audioFile.FileName = fileName;
					audioFile.Data = dataRead;
					audioFile.Channels = fileInfoRead.NumChannels;
					audioFile.BitDepth = AudioIoBitDepthToAudioBotBitDepth(fileInfoRead.BitDepth);
					audioFile.SampleRate = (uint)fileInfoRead.SampleRate;
					// Frames comes from the buffer length, not from readFrames, so it equals the
					// header's frame count even if fewer frames were read: 88200 floats / 2
					// channels = 44100.
					audioFile.Frames = (uint)audioFile.Data.Length / fileInfoRead.NumChannels;
				}
			}
			catch(Exception)
			{
			}
			finally
			{
				if(reader != null)
					reader.Close();
				
				if(fStream != null)
					fStream.Close();
			}

			return audioFile;
		}

		public static bool PutAudioData(string fileName, AudioFile audioFile, AudioFileProgress progress, out bool wasCancelled)
		{
			// Only an exception turns this false; a cancelled write still returns true with
			// wasCancelled set.
			bool succeeded = true;
			wasCancelled = false;
			AudioFileWriter writer = null;
			FileStream fileStream = null;

			try
			{
				string directoryName = Path.GetDirectoryName(fileName);
				// GetDirectoryName gives an empty string for a bare file name, which means the
				// current directory, so nothing needs creating.
				if((directoryName != "")&&(!Directory.Exists(directoryName)))
				{
					Directory.CreateDirectory(directoryName);
				}

				AudioFileInfo fileInfo = null;
				string ext = Path.GetExtension(fileName).ToLower();

				if(ext == ".wav")
				{
					fileInfo = new AudioFileInfo(AudioFormat.Wave);
					fileInfo.SampleRate = audioFile.SampleRate;
					fileInfo.NumChannels = audioFile.Channels;
				}
				else if((ext == ".aif")||(ext == ".aiff"))
				{
					fileInfo = new AudioFileInfo(AudioFormat.Aiff);
					fileInfo.SampleRate = audioFile.SampleRate;
					fileInfo.NumChannels = audioFile.Channels;
				}
				else if(ext == ".mp3")
				{
					fileInfo = new AudioFileInfo(AudioFormat.Mp3);
					fileInfo.SampleRate = audioFile.SampleRate;
					fileInfo.NumChannels = audioFile.Channels;
					// MP3 is written as joint stereo at a constant 320000 bit rate; Ogg below uses
					// a constant 160000.
					fileInfo.Mp3Mode = Mp3Modes.J_Stereo;
					fileInfo.VbrMode = VbrModes.CBR;
					fileInfo.BitRate = 320000;
				}
				else if(ext == ".ogg")
				{
					fileInfo = new AudioFileInfo(AudioFormat.Ogg);
					fileInfo.SampleRate = audioFile.SampleRate;
					fileInfo.NumChannels = audioFile.Channels;
					fileInfo.VbrMode = VbrModes.CBR;
					fileInfo.BitRate = 160000;
				}
				else if(ext == ".flac")
				{
					fileInfo = new AudioFileInfo(AudioFormat.Flac);
					fileInfo.SampleRate = audioFile.SampleRate;
					fileInfo.NumChannels = audioFile.Channels;
				}
				else if (ext == ".raw")
                {
					fileInfo = new AudioFileInfo(AudioFormat.Raw);
					fileInfo.SampleRate = audioFile.SampleRate;
					fileInfo.NumChannels = audioFile.Channels;
				}

                // Any other extension leaves fileInfo null, so reading Format throws, the catch
                // sets succeeded to false and nothing is written.
                if (fileInfo.Format == AudioFormat.Wave) // it's just wave for now...
                {
					// The wave branch ignores fileInfo and audioFile.BitDepth and passes a fixed
					// 16. It reports no progress, so wasCancelled stays false.
					zenroVik.WaveFile waveFile = new zenroVik.WaveFile(audioFile.Data, (uint)audioFile.SampleRate, (ushort)audioFile.Channels, 0);
					waveFile.Write(fileName, 16);
				}
				else // not wave - use cylerelIo
                {
					fileInfo.BitDepth = AudioBotBitDepthToAudioIoBitDepth(audioFile.BitDepth);
					fileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
					writer = new AudioFileWriter(fileStream, fileInfo);
					// Writes audioFile.Frames frames taken from Data, with progress wrapped as in
					// GetAudioData.
					writer.Write(audioFile.Data, audioFile.Frames, (uint readProgress, System.String taskDescriptor) => { return progress != null && progress(readProgress, taskDescriptor); }, out wasCancelled);
				}
			}
			catch(Exception)
			{
				succeeded = false;
			}
			finally
			{
				if(writer != null)
				{
					writer.Close();
					writer = null;
				}
				if(fileStream != null)
				{
					fileStream.Close();
					fileStream = null;
				}

				// A cancelled write leaves a partial file. It is deleted only after the writer and
				// stream are closed, so no open handle still holds it.
				if(wasCancelled)
				{
					File.Delete(fileName);
				}
			}	

			return succeeded;
		}

		/// <summary>
		/// Reads only the header: Data stays null while Frames comes straight from the header's
		/// frame count. Returns null if the file can't be opened or its header can't be read.
		/// </summary>
		public static AudioFile GetAudioHeader(string fileName)
		{
			FileStream fStream = null;
			AudioFileReader reader = null;
			AudioFile audioFile = null;

			try
			{
				fStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				reader = new AudioFileReader(fStream);
	
				AudioFileInfo fileInfo = reader.FileInfo;

				audioFile = new AudioFile();

				audioFile.FileName = fileName;
				audioFile.Channels = fileInfo.NumChannels;
				audioFile.BitDepth = AudioIoBitDepthToAudioBotBitDepth(fileInfo.BitDepth);
				audioFile.SampleRate = (uint)fileInfo.SampleRate;
				audioFile.Frames = (uint)fileInfo.NumFrames;
			}
			catch(Exception)
			{
			}
			finally
			{
				if(reader != null)
					reader.Close();
				
				if(fStream != null)
					fStream.Close();
			}

			return audioFile;
		}


		public static AudioFile.BitDepthType AudioIoBitDepthToAudioBotBitDepth(UncompressedBitDepth bitDepth)
		{
			AudioFile.BitDepthType bitDepthType = AudioFile.BitDepthType.Signed16;

			switch(bitDepth)
			{
				case UncompressedBitDepth.Unsigned8:
					bitDepthType = AudioFile.BitDepthType.Unsigned8;
					break;
				case UncompressedBitDepth.Signed16:
					bitDepthType = AudioFile.BitDepthType.Signed16;
					break;
				case UncompressedBitDepth.Signed24:
					bitDepthType = AudioFile.BitDepthType.Signed24;
					break;
				case UncompressedBitDepth.Signed32:
					bitDepthType = AudioFile.BitDepthType.Signed32;
					break;
				case UncompressedBitDepth.Float32:
					bitDepthType = AudioFile.BitDepthType.Float;
					break;
				case UncompressedBitDepth.Float64:
					bitDepthType = AudioFile.BitDepthType.Double;
					break;
			}

			return bitDepthType;
		}

		public static UncompressedBitDepth AudioBotBitDepthToAudioIoBitDepth(AudioFile.BitDepthType bitDepth)
		{
			// Both converters fall back to Signed16 for any value without a case. For the six
			// listed depths the two methods are inverses.
			UncompressedBitDepth bitDepthType = UncompressedBitDepth.Signed16;

			switch(bitDepth)
			{
				case AudioFile.BitDepthType.Unsigned8:
					bitDepthType = UncompressedBitDepth.Unsigned8;
					break;
				case AudioFile.BitDepthType.Signed16:
					bitDepthType = UncompressedBitDepth.Signed16;
					break;
				case AudioFile.BitDepthType.Signed24:
					bitDepthType = UncompressedBitDepth.Signed24;
					break;
				case AudioFile.BitDepthType.Signed32:
					bitDepthType = UncompressedBitDepth.Signed32;
					break;
				case AudioFile.BitDepthType.Float:
					bitDepthType = UncompressedBitDepth.Float32;
					break;
				case AudioFile.BitDepthType.Double:
					bitDepthType = UncompressedBitDepth.Float64;
					break;
			}

			return bitDepthType;
		}


		public static string BuildWaveInfoString(AudioFile audioFile)
		{
			if(audioFile == null)
				return "";

			// Float division: 88200 frames at 44100 Hz give 2.000. A SampleRate of 0 yields
			// Infinity, or NaN with 0 frames, rather than an exception.
			float lengthInSeconds = (float)audioFile.Frames / (float)audioFile.SampleRate;
			string channelDescription = "";

			switch(audioFile.Channels)
			{
				case 1:
					channelDescription = "mono";
					break;
				case 2:
					channelDescription = "stereo";
					break;
				case 4:
					channelDescription = "quad";
					break;
				case 6:
					channelDescription = "5.1";
					break;
				default:
					channelDescription = audioFile.Channels.ToString();
					break;
			}

			string infoString = lengthInSeconds.ToString("N3") + " s, " + audioFile.SampleRate + " Hz, " ;

			switch(audioFile.BitDepth)
			{
				case AudioFile.BitDepthType.Unsigned8:
				case AudioFile.BitDepthType.Signed16:
				case AudioFile.BitDepthType.Signed24:
				case AudioFile.BitDepthType.Signed32:
					// The enum name itself is printed, so a 2 s Signed16 stereo clip at 44100 Hz
					// reads "2.000 s, 44100 Hz, Signed16-bit, stereo", with decimals in the
					// current culture's format.
					infoString += audioFile.BitDepth.ToString() + "-bit, " + channelDescription;
					break;

				case AudioFile.BitDepthType.Float:
					infoString += "32-bit (IEEE float), " + channelDescription;
					break;

				case AudioFile.BitDepthType.Double:
					infoString += "64-bit (IEEE float), " + channelDescription;
					break;

				default:
					infoString += "Unknown Bit Depth, " + channelDescription;
					break;

			}

			return infoString;
		}


		public static string[] GetFiles(string path, SearchOption searchOption)
		{
			return GetFiles(path, "", searchOption);
		}

		public static string[] GetFiles(string path, string namePattern, SearchOption searchOption)
		{
			// An empty pattern means every file name. The pattern is joined with each extension,
			// so "take" becomes "take.wav", "take.aif" and so on.
			if(namePattern == "")
				namePattern = "*";

			// Results are grouped by extension in the order listed, not sorted overall, and .raw
			// files are not searched.
			return Directory.GetFiles(path, namePattern + ".wav", searchOption).Concat(
					Directory.GetFiles(path, namePattern + ".aif", searchOption)).Concat(
					Directory.GetFiles(path, namePattern + ".aiff", searchOption)).Concat(
					Directory.GetFiles(path, namePattern + ".mp3", searchOption)).Concat(
					Directory.GetFiles(path, namePattern + ".ogg", searchOption)).Concat(
					Directory.GetFiles(path, namePattern + ".flac", searchOption)).ToArray<string>();
		}

		public static bool HasAudioExtension(string path)
		{
			string ext = Path.GetExtension(path).ToLower();

			// Checks the same six extensions as GetFiles; .raw, which PutAudioData accepts,
			// returns false here.
			if((ext == ".wav")||(ext == ".aif")||(ext == ".aiff")||(ext == ".mp3")||(ext == ".ogg")||(ext == ".flac"))
				return true;

			return false;
		}
	}
}
