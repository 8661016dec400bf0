/*
 * An Exception subclass that only forwards its message, and optionally a causing exception, to the
 * base constructor.
 */
using System;

namespace alviRa.winML
{
    public class WinMLDataTypeException : Exception
    {
        public WinMLDataTypeException(string message) : base(message)
        {
        }

        /// <summary>
        /// The wrapped exception becomes InnerException, so the original error survives rethrowing.
        /// </summary>
        public WinMLDataTypeException(string message, Exception innerException) : base(message,
            innerException)
        {
        }
    }
}
