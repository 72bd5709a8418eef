using System;
using System.Reflection;

namespace ELDALIA.PerformanceSeating.Revit
{
    /// <summary>
    /// The class and method named by a wrapped command's "type full name,method" string (see
    /// BaseWrappedCommand.GetMethod). The type is looked up in the add-in's assembly.
    /// </summary>
    public class WpfEventCommandArgs
    {
        public Type EventClass { get; }
        public MethodInfo Method { get; }

        public WpfEventCommandArgs(string args)
        {
            string[] parts = args.Split(',');
            EventClass = Type.GetType(parts[0], true);
            Method = EventClass.GetMethod(parts[1], Type.EmptyTypes);
        }
    }
}
