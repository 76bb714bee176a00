// Stand-in for the engine protocol's request to run the engine's own analyzers after the build.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.analysis
{
    [Serializable]
    public class RunPostBuildAnalyzersRequestMessage : AbstractMessage
    {
    }
}
