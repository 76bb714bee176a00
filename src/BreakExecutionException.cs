/*
 * An internal exception type with no members of its own, offering the usual message and
 * inner-exception constructors plus the serialization constructor that the [Serializable]
 * attribute needs.
 */
using System;
using System.Runtime.Serialization;

namespace Velvevio.Dottest.Tool.App
{
    [Serializable]
    internal class BreakExecutionException : Exception
    {
        public BreakExecutionException()
        {
        }

        public BreakExecutionException(String message)
            : base(message)
        {
        }

        public BreakExecutionException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor; it only hands the stored data to the Exception base.
        /// </summary>
        protected BreakExecutionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
