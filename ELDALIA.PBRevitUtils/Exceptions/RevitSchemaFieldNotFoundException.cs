/*
 * Declares RevitSchemaFieldNotFoundException, which derives from Exception rather than
 * RevitSchemaException, so a catch of RevitSchemaException will not catch it.
 */
using System;

namespace ELDALIA.PBRevitUtils.Exceptions;

public class RevitSchemaFieldNotFoundException : Exception
{
    public RevitSchemaFieldNotFoundException() { }
    public RevitSchemaFieldNotFoundException(string message) : base(message) { }
    public RevitSchemaFieldNotFoundException(string message, Exception inner) : base(message, inner) { }
}
