// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB.Events
{
    /// <summary>Revit has started and add-ins may now use the whole application.</summary>
    public class ApplicationInitializedEventArgs : EventArgs
    {
        internal ApplicationInitializedEventArgs()
        {
        }
    }

    /// <summary>Something happened to a document.</summary>
    public abstract class RevitAPIEventArgs : EventArgs
    {
        internal RevitAPIEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    /// <summary>A document has been opened.</summary>
    public class DocumentOpenedEventArgs : RevitAPIEventArgs
    {
        internal DocumentOpenedEventArgs(Document document) : base(document)
        {
        }
    }

    /// <summary>A document is about to close.</summary>
    public class DocumentClosingEventArgs : RevitAPIEventArgs
    {
        internal DocumentClosingEventArgs(Document document) : base(document)
        {
        }
    }
}
