/*
 * Declares CorruptedCommandLineArgsException, a critical exception raised for bad command-line
 * arguments. Each of its four constructors only passes its arguments to the matching
 * DotTestCriticalException constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Velvevio.Dottest.Tool.Common.Exceptions;

namespace Velvevio.Dottest.Tool.App.Exceptions.Critical
{
    [Serializable()]
    class CorruptedCommandLineArgsException : DotTestCriticalException
    {
        public CorruptedCommandLineArgsException() : base()
        { }

        public CorruptedCommandLineArgsException(string message) : base(message)
        { }

        public CorruptedCommandLineArgsException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// This constructor rebuilds the exception from serialized data, so it must stay for the
        /// [Serializable] type to deserialize.
        /// </summary>
        protected CorruptedCommandLineArgsException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
