/*
 * Times an operation: Start returns an already running Stopwatch, and Stop halts it and reads its
 * elapsed milliseconds, returning quietly when given null.
 */
using System.Diagnostics;

namespace Cross.Developer
{
    public static class PerformanceHelper
    {
        public static Stopwatch Start()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            return stopwatch;
        }

        public static void Stop(string message, Stopwatch stopwatch)
        {
            if(stopwatch == null)
            {
                return;
            }

            stopwatch.Stop();
            var ms = stopwatch.ElapsedMilliseconds;
            var messageInfo = $"[{message}]: {ms} ms";
        }
    }
}
