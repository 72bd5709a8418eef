// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.Exceptions
{
    /// <summary>Base of every failure the stand-in reports.</summary>
    public class ApplicationException : System.Exception
    {
        public ApplicationException(string message) : base(message) { }
    }

    /// <summary>An argument the stand-in cannot take.</summary>
    public class ArgumentException : ApplicationException
    {
        public ArgumentException(string message) : base(message) { }
    }

    /// <summary>An argument that must not be null was null.</summary>
    public class ArgumentNullException : ArgumentException
    {
        public ArgumentNullException(string paramName) : base($"The argument \"{paramName}\" is null.") { }
    }

    /// <summary>A call the document's state does not allow, such as a change outside a transaction.</summary>
    public class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    /// <summary>The user cancelled a pick, or there was nothing left to pick.</summary>
    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}
