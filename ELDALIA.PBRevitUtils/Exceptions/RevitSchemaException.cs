/*
 * Declares RevitSchemaException, derived directly from Exception; its inner-exception constructor
 * keeps the underlying cause for callers.
 */
using System;

namespace ELDALIA.PBRevitUtils.Exceptions;

public class RevitSchemaException : Exception
{
    public RevitSchemaException() { }
    public RevitSchemaException(string message) : base(message) { }
    public RevitSchemaException(string message, Exception inner) : base(message, inner) { }
}
