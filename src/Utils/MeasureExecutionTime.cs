using System;
using System.Diagnostics;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Traces how long the block that it guards took.
    /// </summary>
    public class MeasureExecutionTime : IDisposable
    {
        private readonly string name;

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public MeasureExecutionTime(string name)
        {
            this.name = name;
        }

        public void Dispose()
        {
            Trace.WriteLine($"{name}: {stopwatch.ElapsedMilliseconds} ms");
        }
    }
}
