/*
 * Times a scope: the stopwatch starts in the constructor and stops on Dispose, so it is meant for
 * a using block.
 */
using System;

namespace Y3.Utils
{
    public class ExecutionTimer : IDisposable
    {
        System.Diagnostics.Stopwatch stopwatch;
        string timerName;
        public ExecutionTimer(string timerName)
        {
            this.timerName = timerName;
            this.stopwatch = System.Diagnostics.Stopwatch.StartNew();
        }

        public void Dispose()
        {
            this.stopwatch.Stop();
        }
    }
}
