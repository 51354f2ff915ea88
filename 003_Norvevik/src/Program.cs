/*
 * Program entry point. It holds the application-wide singletons (engine, settings, banner manager,
 * licensing) as static fields. Main enforces a single running instance through a file lock,
 * initialises the banner state, hooks the exception handlers, and runs a
 * WindowsFormsApplicationBase subclass. That subclass keeps a splash screen showing progress while
 * the blacklist and the next banner are fetched, and only then builds the main form. When the
 * application loop returns, BannerManager.Close promotes any banner that was downloaded.
 */
using System.Windows.Forms;
using System;
using System.IO;
using System.Threading;
using Microsoft.VisualBasic.ApplicationServices;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using Norvevik.Data;

namespace Norvevik
{
	static class Program
	{
		public static Engine Engine = new Engine();
		public static Settings Settings = new Settings();
		public static BannerManager BannerManager = new BannerManager();

		public static string ApplicationName = "DSP Anime";
		public static int ApplicationId = 8214583;

		static FileStream _m;
		/// <summary>
		/// A lock on the file "DSPAnime.lock" in the temporary folder (a named mutex is not shared
		/// between processes under Mono; a file lock is). The file is kept open in a static field,
		/// so the lock stays claimed for the life of the process.
		/// </summary>
		private static bool IsSingleInstance()
		{
			try
			{
				// FileShare.ReadWrite lets a second process open the file; it is the byte-range
				// Lock that throws IOException when another process already holds it.
				_m = new FileStream(Path.Combine(Path.GetTempPath(), "DSPAnime.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				_m.Lock(0, 1);
			}
			catch (IOException)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Each version part is cast to byte without a check, so only its low 8 bits are kept; for
		/// example, a build number of 300 becomes 44.
		/// </summary>
		public static Licensing Licensing = new Licensing(ApplicationId,
			((byte)Assembly.GetExecutingAssembly().GetName().Version.Major),
			((byte)Assembly.GetExecutingAssembly().GetName().Version.Minor),
			((byte)Assembly.GetExecutingAssembly().GetName().Version.Build),
			((byte)Assembly.GetExecutingAssembly().GetName().Version.Revision));
		[STAThread]
		static void Main()
		{
			if (!IsSingleInstance())
			{
				System.Windows.Forms.MessageBox.Show("多重起動は禁止されています。\n一度に実行することができるDSP Animeインスタンスは1つのみです。", "プログラムを起動できません");
				// Kill ends the process at once, so nothing after this line runs for a second
				// instance.
				Process.GetCurrentProcess().Kill();
			}

            PatchInfo.Initialize();

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// Init must run before the splash-screen code calls GetNextBanner, because that method
			// uses the paths Init sets.
			BannerManager.Init("http://www.kumo-studio.example/banners/DSPAnimeBannerJP.png", "http://www.kumo-studio.example/banners/DSPAnimeBannerJP.txt", 
				"Resources.SplashScreenArt.splashbanner_001.png", "http://www.kumo-studio.example/?page_id=1041&lang=ja");

			AppDomain.CurrentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(ProcessAppException);
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ProcessThrException);
			var App = new DSPAnimeApp();
			// The value is in milliseconds, so the splash screen stays for at least 1.7 seconds
			// even when the main form is ready sooner.
			App.MinimumSplashScreenDisplayTime = 1700;
			App.Run(Environment.GetCommandLineArgs());

			// This runs only after Run returns, that is, once the application has shut down.
			BannerManager.Close();
		}
		private static void ProcessAppException(object sender, System.UnhandledExceptionEventArgs e)
		{
		}

		private static void ProcessThrException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			// Only a FileNotFoundException raised on a UI thread is handled here, and it ends the
			// process with exit code 0. Any other thread exception is ignored.
			if ((e.Exception) is FileNotFoundException)
			{
				MessageBox.Show("Missing files, could not start program. Error code: 100.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Environment.Exit(0);
			}
		}
		public static Process PriorProcess()
		{
			Process currentProcess = Process.GetCurrentProcess();
			// A match needs both the same process name and the same executable path. Returns the
			// first such process other than this one, or null.
			foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
				if ((process.Id != currentProcess.Id) && (process.MainModule.FileName == currentProcess.MainModule.FileName))
					return process;
			return null;
		}
        public static Version Version = new Version(1, 2);

		public class ProgressTracker
		{
			private uint m_lastPercent;
			public uint NumOperations;
			public uint CurOperation;

			/// <summary>
			/// Equality is checked first, so 0 of 0 gives 100. Otherwise the integer division
			/// rounds down; for example, 1 of 3 gives 33. CurOperation above NumOperations gives
			/// more than 100, such as 4 of 3 giving 133.
			/// </summary>
			public uint Percent
			{
				get
				{
					if(NumOperations == CurOperation)
					{
						return 100;
					}
					else if (NumOperations == 0)
					{
						return 0;
					}
					return CurOperation * 100 / NumOperations;
				}
			}

			/// <summary>
			/// The callback returns true to request cancellation. It is called only when the
			/// percentage rises above the last one reported, so increments that leave the
			/// percentage unchanged skip it and leave wasCancelled false.
			/// </summary>
			public void IncrementAndFire(Program.Progress progressUpdate, out bool wasCancelled)
			{
				wasCancelled = false;
				CurOperation++;
				if (progressUpdate != null)
				{
					var percent = Percent;
					if (percent > m_lastPercent)
					{
						wasCancelled = progressUpdate(percent, "");
						m_lastPercent = percent;
					}
				}
			}

			public void IncrementByAmountAndFire(Program.Progress progressUpdate, uint increment, out bool wasCancelled)
			{
				wasCancelled = false;
				// Clamping keeps Percent at no more than 100 however large the increment is.
				CurOperation += increment;
				if (CurOperation > NumOperations)
				{
					CurOperation = NumOperations;
				}
				if (progressUpdate != null)
				{
					var percent = Percent;
					if (percent > m_lastPercent)
					{
						wasCancelled = progressUpdate(percent, "");
						m_lastPercent = percent;
					}
				}
			}
			/// <summary>
			/// The callback's cancellation result is ignored here, and the callback is skipped when
			/// 100 was already reported.
			/// </summary>
			public void CompleteAndFire(Program.Progress progressUpdate)
			{
				CurOperation = NumOperations;
				if (progressUpdate != null)
				{
					var percent = Percent;
					if (percent > m_lastPercent)
					{
						progressUpdate(percent, "");
						m_lastPercent = percent;
					}
				}
			}
		}

		public delegate bool Progress(uint percent, string taskDescriptor);

		class DSPAnimeApp : WindowsFormsApplicationBase
		{
			protected override void OnCreateSplashScreen()
			{
				SplashScreen = new SplashScreenForm();
			}

			protected override void OnCreateMainForm()
			{
				// Three steps give 33, 66 and then 100 on the splash screen. At design time the
				// first step is skipped, giving 0, 33 and 66 instead. The network calls between
				// the steps hold up the main form.
				var progress = new ProgressTracker();
				progress.NumOperations = 3;
				if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
				{
					progress.CurOperation++;
				}
				SetProgress((int)progress.Percent);

				// The result is ignored. A failed load leaves the blacklist empty or partly
				// filled, and the checks in Licensing then find fewer keys.
				Norvevik.Licensing.GetBlackListedLicenses();

				Program.BannerManager.GetNextBanner();
				progress.CurOperation++;

				SetProgress((int)progress.Percent);

				progress.CurOperation++;

				SetProgress((int)progress.Percent);
				this.MainForm = new MainForm(Environment.GetCommandLineArgs());
			}

			private void SetProgress(int percent)
			{
				// Without a splash screen, progress is simply not shown.
				if(SplashScreen == null)
				{
					return;
				}
				((SplashScreenForm)SplashScreen).SetProgressInternal(percent);
			}
		}

	}
}
