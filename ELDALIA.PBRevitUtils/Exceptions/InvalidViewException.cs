/*
 * Declares InvalidViewException, a plain Exception subclass that adds nothing beyond the three
 * usual constructors.
 */
using System;

namespace ELDALIA.PBRevitUtils.Exceptions;

public class InvalidViewException : Exception
{
    public InvalidViewException() { }

    public InvalidViewException(string message) : base(message) { }

    public InvalidViewException(string message, Exception inner) : base(message, inner) { }
}
