// Stand-in for PortAudioSharp, the PortAudio binding, and the sound device it opens: these
// machines have no sound device. The stream calls the program's callback on its own thread at the
// real-time rate of the stream, and drops the samples; when the environment variable
// PORTAUDIO_STANDIN_WAV names a file, the played samples are appended to it as a 32-bit float WAV.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace PortAudioSharp
{
	public static class PortAudio
	{
		public enum PaStreamCallbackResult { Continue = 0, Complete = 1, Abort = 2 }

		[Flags]
		public enum PaStreamCallbackFlags : uint
		{
			None = 0, InputUnderflow = 1, InputOverflow = 2, OutputUnderflow = 4, OutputOverflow = 8, PrimingOutput = 16
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PaStreamCallbackTimeInfo
		{
			public double inputBufferAdcTime;
			public double currentTime;
			public double outputBufferDacTime;
		}

		public delegate PaStreamCallbackResult PaStreamCallbackDelegate(IntPtr input, IntPtr output, uint frameCount, ref PaStreamCallbackTimeInfo timeInfo, PaStreamCallbackFlags statusFlags, IntPtr userData);
	}

	/// <summary>
	/// One output stream of interleaved float samples.
	/// </summary>
	public class Audio : IDisposable
	{
		public static bool LoggingEnabled;

		private readonly int m_inputChannels, m_outputChannels, m_sampleRate;
		private readonly uint m_framesPerBuffer;
		private readonly PortAudio.PaStreamCallbackDelegate m_callback;
		private Thread m_thread;
		private volatile bool m_running;

		public Audio(int inputChannels, int outputChannels, int sampleRate, uint framesPerBuffer, PortAudio.PaStreamCallbackDelegate callback)
		{
			m_inputChannels = inputChannels;
			m_outputChannels = outputChannels;
			m_sampleRate = sampleRate;
			m_framesPerBuffer = framesPerBuffer;
			m_callback = callback;
			Log("stream opened: " + outputChannels + " channels, " + sampleRate + " Hz, " + framesPerBuffer + " frames per buffer");
		}

		public void Start()
		{
			if (m_running) return;
			m_running = true;
			m_thread = new Thread(Run) { IsBackground = true, Name = "PortAudio stand-in" };
			m_thread.Start();
		}

		public void Stop()
		{
			m_running = false;
			if (m_thread != null && m_thread != Thread.CurrentThread) m_thread.Join();
			m_thread = null;
		}

		public void Dispose()
		{
			Stop();
		}

		private void Run()
		{
			int samples = (int)m_framesPerBuffer * m_outputChannels;
			IntPtr input = Marshal.AllocHGlobal(Math.Max(1, (int)m_framesPerBuffer * m_inputChannels) * sizeof(float));
			IntPtr output = Marshal.AllocHGlobal(samples * sizeof(float));
			float[] block = new float[samples];
			string wavPath = Environment.GetEnvironmentVariable("PORTAUDIO_STANDIN_WAV");
			Stopwatch clock = Stopwatch.StartNew();
			long framesDone = 0;
			try
			{
				while (m_running)
				{
					var timeInfo = new PortAudio.PaStreamCallbackTimeInfo
					{
						currentTime = clock.Elapsed.TotalSeconds,
						outputBufferDacTime = (double)framesDone / m_sampleRate
					};
					var result = m_callback(input, output, m_framesPerBuffer, ref timeInfo, PortAudio.PaStreamCallbackFlags.None, IntPtr.Zero);
					if (!string.IsNullOrEmpty(wavPath))
					{
						Marshal.Copy(output, block, 0, samples);
						AppendToWave(wavPath, block);
					}
					framesDone += m_framesPerBuffer;
					if (result != PortAudio.PaStreamCallbackResult.Continue) break;
					// The next buffer is due when the device would have played this one.
					int wait = (int)(framesDone * 1000 / m_sampleRate - clock.ElapsedMilliseconds);
					if (wait > 0) Thread.Sleep(wait);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(input);
				Marshal.FreeHGlobal(output);
				m_running = false;
			}
		}

		/// <summary>
		/// Appends one block to a float WAV file, creating it with its header first, and keeps the
		/// RIFF and data sizes up to date so the file can be read at any time.
		/// </summary>
		private void AppendToWave(string path, float[] block)
		{
			using (var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite))
			using (var writer = new BinaryWriter(stream))
			{
				if (stream.Length < 44)
				{
					stream.SetLength(0);
					writer.Write(new[] { 'R', 'I', 'F', 'F' });
					writer.Write(36u);
					writer.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
					writer.Write(16u);
					writer.Write((ushort)3);
					writer.Write((ushort)m_outputChannels);
					writer.Write((uint)m_sampleRate);
					writer.Write((uint)(m_sampleRate * m_outputChannels * 4));
					writer.Write((ushort)(m_outputChannels * 4));
					writer.Write((ushort)32);
					writer.Write(new[] { 'd', 'a', 't', 'a' });
					writer.Write(0u);
				}
				stream.Seek(0, SeekOrigin.End);
				foreach (float sample in block) writer.Write(sample);
				uint dataBytes = (uint)(stream.Length - 44);
				stream.Seek(4, SeekOrigin.Begin);
				writer.Write(dataBytes + 36);
				stream.Seek(40, SeekOrigin.Begin);
				writer.Write(dataBytes);
			}
		}

		private static void Log(string message)
		{
			if (LoggingEnabled) Console.WriteLine("PortAudio stand-in: " + message);
		}
	}
}
