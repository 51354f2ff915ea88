using System.Diagnostics;
using System.Threading;

namespace Win32
{
    /// <summary>
    /// Class to facilitate high precision 
    /// performance timing using the
    /// Stopwatch's performance counter
    /// </summary>
    internal class HiPerfTimer
    {
        private long startTime, stopTime;
        private long freq;

        // Constructor
        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;

            // The frequency is fixed at boot, so it is read once here.
            freq = Stopwatch.Frequency;
        }

        // Start the timer
        public void Start()
        {
            // lets do the waiting threads their work
            Thread.Sleep(0);
            
            // Sleep(0) yields the rest of the time slice just before sampling, which lowers the
            // chance of a context switch inside the measured span.
            startTime = Stopwatch.GetTimestamp();
        }

        // Stop the timer
        public void Stop()
        {
            stopTime = Stopwatch.GetTimestamp();
        }

        public double Duration
        {
            get
            {
                // Counter ticks divided by ticks per second give seconds. This is only meaningful
                // after both Start and Stop have been called.
                return (stopTime - startTime) / (double)freq;
            }
        }
    }
}
