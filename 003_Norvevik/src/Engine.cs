using PortAudioSharp;
using System;
using System.Windows.Forms;
using zenroVik;

namespace Norvevik
{
	public class Engine
	{
		private PortAudioSharp.Audio m_audio;
		private Patch m_patch;

		private bool m_bRendering;

		/// <summary>
		/// This field is static, so setting SampleRate on one Engine changes it for all of them;
		/// Start reads it when opening the stream.
		/// </summary>
		private static float m_sampleRate = 44100;

		public Patch Patch {
			get {
				return this.m_patch;
			}
			set {
				this.m_patch = value;
			}
		}

		public float SampleRate
		{
			get
			{
				return m_sampleRate;
			}
			set
			{
				m_sampleRate = value;
			}
		}

		public bool Rendering
		{
			get { return m_bRendering; }
			set { m_bRendering = value; }
		}

		public Engine()
		{
		}

		~Engine()
		{
			if(m_audio != null)
				m_audio.Dispose();
		}
		private float[] callbackBuffer = new float[512];

		public PortAudio.PaStreamCallbackResult myPaStreamCallback(IntPtr input, IntPtr output, uint frameCount, ref PortAudio.PaStreamCallbackTimeInfo timeInfo, PortAudio.PaStreamCallbackFlags statusFlags, IntPtr userData)
		{
			try
			{
				// Two floats per frame for interleaved stereo, e.g. 2048 frames need 4096; the
				// buffer only ever grows.
				if(callbackBuffer.Length < frameCount * 2)
					callbackBuffer = new float[frameCount * 2];

				// While rendering, or with no patch, silence is sent out without processing.
				// The program's thread starts, stops and swaps voices under the same lock
				// (MainForm StartPatch, StopPreviousPatch, KeyOn, KeyOff).
				lock (this)
				{
					if((m_patch != null) && (!m_bRendering))
					{
						m_patch.Process(ref callbackBuffer, 2);
					}
					else
					{
						Array.Clear(callbackBuffer, 0, callbackBuffer.Length);
					}
				}
				System.Runtime.InteropServices.Marshal.Copy(callbackBuffer, 0, output, (int)frameCount * 2);
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
			return PortAudio.PaStreamCallbackResult.Continue;
		}


		public void Start()
		{
			/* open up the audio device and start the audio engine */
			PortAudioSharp.Audio.LoggingEnabled = true;
			m_audio = new Audio(0, 2, (int)m_sampleRate, 2048, this.myPaStreamCallback);
			m_audio.Start();
		}

		/// <summary>
		/// Start must have run first; m_audio is null until then.
		/// </summary>
		public void Stop()
		{
			m_audio.Stop();
		}
	}
}
