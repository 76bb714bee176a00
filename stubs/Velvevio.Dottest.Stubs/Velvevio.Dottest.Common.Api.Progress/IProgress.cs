// Stand-in for the maker's progress API: nested units of work that report as they go.
using System;

namespace Velvevio.Dottest.Common.Api.Progress
{
    public interface ICancel
    {
        bool IsCanceled { get; }
    }

    public interface IProgress : ICancel
    {
        void BeginTask();
        void BeginTask(long totalWork);
        void BeginTask(string name);
        void BeginTask(string name, long totalWork);
        IProgress Sub();
        IProgress Sub(long work);
        void Set(int percentage);
        void SetSubMessage(string message);
        void Increment(long work);
        void TimeNotification(TimeSpan interval, string message, bool force);
        void Done();
    }

    public interface ICancellableProgress : IProgress
    {
    }
}
