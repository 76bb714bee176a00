// Stand-in for the maker's base of the exceptions that stop dottestcli.
using System;
using System.Runtime.Serialization;

namespace Velvevio.Dottest.Tool.Common.Exceptions
{
    [Serializable]
    public class DotTestCriticalException : Exception
    {
        public DotTestCriticalException()
        {
        }

        public DotTestCriticalException(string message)
            : base(message)
        {
        }

        public DotTestCriticalException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DotTestCriticalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

namespace Velvevio.Dottest.Tool.Common.Exceptions
{
    // Test Impact Analysis could not run: dottestcli stops.
    [System.Serializable]
    public class DotTestTiaCriticalException : DotTestCriticalException
    {
        public DotTestTiaCriticalException(string message)
            : base(message)
        {
        }
    }
}
