// Stand-in for the maker's time counter: how long a step took.
using System;
using System.Diagnostics;

namespace Velvevio.Dottest.Tool.Common.Diagnostics.Timers
{
    public sealed class TimeCounter
    {
        private readonly Stopwatch _watch = new Stopwatch();

        public TimeSpan Elapsed => _watch.Elapsed;

        public void Start() => _watch.Start();

        public void Stop() => _watch.Stop();
    }
}
