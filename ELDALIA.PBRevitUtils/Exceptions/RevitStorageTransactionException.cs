/*
 * Exception type with the three usual constructors, each passing its message and inner exception,
 * when given, on to the base Exception.
 */
using System;

namespace ELDALIA.PBRevitUtils.Exceptions
{
    public class RevitStorageTransactionException : Exception
    {
        public RevitStorageTransactionException()
        {
        }

        public RevitStorageTransactionException(string message)
            : base(message)
        {
        }

        public RevitStorageTransactionException(
            string message,
            Exception inner)
            : base(message, inner)
        {
        }
    }
}
