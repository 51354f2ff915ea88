using System;
using System.IO;
using System.Windows.Forms;
using cylerel;
using cylerel.Controls;
using cylerel.DSP;
using cylerel.Io;

namespace SignalViewer
{
	/// <summary>
	/// Opens an audio file (given on the command line, or chosen in a dialog) and shows its first
	/// channel as a waveform and as a spectrogram, in one window.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			string path = args.Length > 0 ? args[0] : null;
			if (path == null)
			{
				OpenFileDialog dialog = new OpenFileDialog();
				dialog.Filter = AudioFileReader.FileFilterOpen;
				if (dialog.ShowDialog() != DialogResult.OK)
					return;
				path = dialog.FileName;
			}

			Signal signal = Open(path);

			SignalDisplay signalDisplay = new SignalDisplay();
			signalDisplay.Dock = DockStyle.Top;
			signalDisplay.Height = 160;
			signalDisplay.Signals = new[] { signal };

			SpectrogramDisplay spectrogramDisplay = new SpectrogramDisplay();
			spectrogramDisplay.Dock = DockStyle.Fill;
			spectrogramDisplay.Spectrogram = new Spectrogram(signal.Data, 1024, 256, Window.WindowType.Hanning, signal.SampleRate);

			Form form = new Form();
			form.Text = Path.GetFileName(path);
			form.Width = 800;
			form.Height = 500;
			form.Controls.Add(spectrogramDisplay);
			form.Controls.Add(signalDisplay);
			Application.Run(form);
		}

		/// <summary>Reads the whole file and keeps its first channel.</summary>
		static Signal Open(string path)
		{
			using (FileStream stream = File.OpenRead(path))
			using (AudioFileReader reader = new AudioFileReader(stream))
			{
				AudioFileInfo info = reader.FileInfo;
				float[] frames = new float[reader.GetRequiredBufferLength((uint)info.NumFrames)];
				reader.Read(ref frames, 0, (uint)info.NumFrames, null, out bool cancelled);

				float[] data = new float[info.NumFrames];
				for (int i = 0; i < data.Length; i++)
					data[i] = frames[i * info.NumChannels];
				return new Signal(data, info.SampleRate);
			}
		}
	}
}
