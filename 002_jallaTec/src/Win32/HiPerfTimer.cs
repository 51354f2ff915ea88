using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

namespace Win32
{
    /// <summary>
    /// Class to facilitate high precision 
    /// performance timing using the Win32
    /// performance counter
    /// </summary>
    internal class HiPerfTimer
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        private long startTime, stopTime;
        private long freq;

        // Constructor
        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;

            // The frequency is fixed at boot, so it is read once here. A false return means no
            // counter, and Win32Exception then takes the last Win32 error.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported
                throw new Win32Exception();
            }
        }

        // Start the timer
        public void Start()
        {
            // lets do the waiting threads their work
            Thread.Sleep(0);
            
            // Sleep(0) yields the rest of the time slice just before sampling, which lowers the
            // chance of a context switch inside the measured span.
            QueryPerformanceCounter(out startTime);
        }

        // Stop the timer
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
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
