// Stand-in for the engine protocol's general messages: the progress-tracked request base, the
// key/value pair, and the run's life-cycle requests and notifications.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages
{
    // A request whose progress ticks the engine sends back carrying the same identifier.
    [Serializable]
    public abstract class AbstractProgressMessage : AbstractMessage
    {
        private long _progressIdentifier;

        public long getProgressIdentifier()
        {
            return _progressIdentifier;
        }

        public void setProgressIdentifier(long progressIdentifier)
        {
            _progressIdentifier = progressIdentifier;
        }
    }

    [Serializable]
    public class StringPair
    {
        private readonly string _key;
        private readonly string _value;

        public StringPair(string key, string value)
        {
            _key = key;
            _value = value;
        }

        public string getKey()
        {
            return _key;
        }

        public string getValue()
        {
            return _value;
        }

        public override string ToString()
        {
            return _key + "=" + _value;
        }
    }

    [Serializable]
    public class ExitMessage : AbstractMessage
    {
    }

    // Sent to the engine to refresh its context, and by the engine back as the answer.
    [Serializable]
    public class ChangeContextMessage : AbstractMessage
    {
    }

    [Serializable]
    public class RuntimeModeRequestMessage : AbstractMessage
    {
    }

    [Serializable]
    public class RuntimeModeResponseMessage : AbstractMessage
    {
        private bool _isIdeRun;

        public bool getIsIdeRun()
        {
            return _isIdeRun;
        }
    }

    [Serializable]
    public class UpdateLoggersRequestMessage : AbstractMessage
    {
        private readonly string _loggingDir;

        public UpdateLoggersRequestMessage(string loggingDir)
        {
            _loggingDir = loggingDir;
        }
    }

    [Serializable]
    public class UpdateLoggersResponseMessage : AbstractMessage
    {
    }

    [Serializable]
    public class AnalysisStartedMessage : AbstractMessage
    {
    }

    [Serializable]
    public class AnalysisStopedMessage : AbstractMessage
    {
    }

    [Serializable]
    public class RelationTagsRequestMessage : AbstractProgressMessage
    {
    }

    [Serializable]
    public class RelationTagsResponseMessage : AbstractMessage
    {
        private string[] _tags;

        public string[] getTags()
        {
            return _tags;
        }
    }
}
