// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.Attributes
{
    /// <summary>Whether Revit opens a transaction around a command, or the command opens its own.</summary>
    public enum TransactionMode
    {
        Manual
    }

    /// <summary>Whether Revit regenerates the document after each change a command makes.</summary>
    public enum RegenerationOption
    {
        Manual
    }

    /// <summary>Marks a command with its transaction mode; the stand-in keeps none, as the commands all open their own.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }

    /// <summary>Marks a command with its regeneration option; the stand-in, with nothing to regenerate, keeps none.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option)
        {
        }
    }
}
