/*
 * Declares six exception types, each deriving directly from System.Exception and adding nothing
 * beyond the three usual constructors: parameterless, message only, and message with inner
 * exception. They carry no extra data and differ only by type, so a catch clause can single one
 * out, while a catch of Exception still receives all of them.
 */
using System;

namespace ELDALIA.PBRevitUtils.Exceptions
{
    public class AddInNotReadyException : Exception
    {
        /// <summary>
        /// The parameterless form leaves Message to the base class default text.
        /// </summary>
        public AddInNotReadyException()
        {
        }

        public AddInNotReadyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Passing a caught exception as inner keeps it, and its stack trace, reachable through
        /// InnerException when this type wraps it.
        /// </summary>
        public AddInNotReadyException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class FamilyNotFoundException : Exception
    {
        public FamilyNotFoundException()
        {
        }

        public FamilyNotFoundException(string message)
            : base(message)
        {
        }

        public FamilyNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class FocusPointNotFoundException : Exception
    {
        public FocusPointNotFoundException()
        {
        }

        public FocusPointNotFoundException(string message)
            : base(message)
        {
        }

        public FocusPointNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class FocusPointNameException : Exception
    {
        public FocusPointNameException()
        {
        }

        public FocusPointNameException(string message)
            : base(message)
        {
        }

        public FocusPointNameException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class AddInRuntimeException : Exception
    {
        public AddInRuntimeException()
        {
        }

        public AddInRuntimeException(string message)
            : base(message)
        {
        }

        public AddInRuntimeException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// This derives from Exception rather than ArgumentNullException, so a catch of
    /// ArgumentException or ArgumentNullException will not catch it.
    /// </summary>
    public class NullParameterException : Exception
    {
        public NullParameterException()
        {
        }

        public NullParameterException(string message)
            : base(message)
        {
        }

        public NullParameterException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
