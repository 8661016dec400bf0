/*
 * Declares an exception type that only forwards its message, and optionally a cause, to Exception.
 */
using System;

namespace alviRa.winML.Exceptions
{
    public class MultithreadingNotSupportedException : Exception
    {
        public MultithreadingNotSupportedException(string message) : base(message)
        {
        }

        /// <summary>
        /// The base constructor keeps the causing exception as InnerException.
        /// </summary>
        public MultithreadingNotSupportedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
