// Stand-in for the engine communicator's message base: every message exchanged with the engine derives from it.
using System;

namespace com.velvevio.dottest.communicator
{
    [Serializable]
    public abstract class AbstractMessage
    {
        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
