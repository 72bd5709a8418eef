/*
 * Exception type whose three constructors pass an optional message and inner exception straight
 * through to the base Exception.
 */
using System;

namespace ELDALIA.PBRevitUtils.Exceptions
{
    public class RevitStorageWriteException : Exception
    {
        public RevitStorageWriteException()
        {
        }

        public RevitStorageWriteException(string message)
            : base(message)
        {
        }

        public RevitStorageWriteException(
            string message,
            Exception inner)
            : base(message, inner)
        {
        }
    }
}
