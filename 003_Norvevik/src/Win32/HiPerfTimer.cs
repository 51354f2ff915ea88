//------------------------------------------------------------------------------
#region Using directives

using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

#endregion

namespace Win32
{
	/// <summary> using High Performance timer - unmanaged code</summary>
	internal class HiPerfTimer
	{
	   [DllImport("Kernel32.dll")]
	   private static extern bool QueryPerformanceCounter(
			 out long lpPerformanceCount);

	   [DllImport("Kernel32.dll")]
	   private static extern bool QueryPerformanceFrequency(
			 out long lpFrequency);

	   private long startTime, stopTime;
	   private long freq;

	   // Constructor
	   public HiPerfTimer()
	   {
		  startTime = 0;
		  stopTime  = 0;

		  // Throws when the counter is unavailable, so a constructed timer always has a frequency.
		  if ( QueryPerformanceFrequency(out freq) == false)
		  {
			 // high-performance counter not supported

			 throw new Win32Exception();
		  }
	   }

	   // Start the timer
	   public void Start()
	   {
		  // lets do the waiting threads there work
		  Thread.Sleep(0);

		  QueryPerformanceCounter(out startTime);
	   }	  

	   // Stop the timer
	   public void Stop()
	   {
		  QueryPerformanceCounter(out stopTime);
	   }	

	   // Returns the duration of the timer (in seconds)
	   public double Duration
	   {
		  get
		  {
			 // Ticks divided by counts per second, e.g. 3,000,000 ticks at 10,000,000 per second
			 // gives 0.3 s. Reads 0 until Start and Stop have both run.
			 return (double)(this.stopTime - this.startTime) / (double) this.freq;
		  }
	   }
	}
}
