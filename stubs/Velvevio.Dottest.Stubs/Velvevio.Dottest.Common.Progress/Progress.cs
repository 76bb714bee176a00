// Stand-in for the maker's progress implementations: one that shows task names and
// notifications on a console, and one that does nothing.
using System;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;

namespace Velvevio.Dottest.Common.Progress
{
    public sealed class ConsoleProgress : ICancellableProgress
    {
        private readonly ILeveledConsole _console;
        private DateTime _lastNotification = DateTime.MinValue;
        private string _lastSubMessage;

        public ConsoleProgress(ILeveledConsole console)
        {
            _console = console;
        }

        public bool IsCanceled => false;

        public void BeginTask()
        {
        }

        public void BeginTask(long totalWork)
        {
        }

        public void BeginTask(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                _console.WriteLine(name, MessageSeverity.Normal);
            }
        }

        public void BeginTask(string name, long totalWork)
        {
            BeginTask(name);
        }

        public IProgress Sub()
        {
            return new ConsoleProgress(_console);
        }

        public IProgress Sub(long work)
        {
            return new ConsoleProgress(_console);
        }

        public void Set(int percentage)
        {
        }

        public void SetSubMessage(string message)
        {
            if (!string.IsNullOrEmpty(message) && message != _lastSubMessage)
            {
                _lastSubMessage = message;
                _console.WriteLine(message, MessageSeverity.Normal);
            }
        }

        public void Increment(long work)
        {
        }

        public void TimeNotification(TimeSpan interval, string message, bool force)
        {
            if (force || DateTime.Now - _lastNotification >= interval)
            {
                _lastNotification = DateTime.Now;
                _console.WriteLine(message, MessageSeverity.Normal);
            }
        }

        public void Done()
        {
        }
    }

    public sealed class DummyProgress : IProgress
    {
        public static readonly DummyProgress Instance = new DummyProgress();

        public bool IsCanceled => false;

        public void BeginTask() { }
        public void BeginTask(long totalWork) { }
        public void BeginTask(string name) { }
        public void BeginTask(string name, long totalWork) { }
        public IProgress Sub() => this;
        public IProgress Sub(long work) => this;
        public void Set(int percentage) { }
        public void SetSubMessage(string message) { }
        public void Increment(long work) { }
        public void TimeNotification(TimeSpan interval, string message, bool force) { }
        public void Done() { }
    }
}
