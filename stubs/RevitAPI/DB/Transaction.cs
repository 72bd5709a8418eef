// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The one open change set of a document. Commit keeps the changes; RollBack, or disposing a
    /// transaction still open, undoes them. On commit the registered updaters run first, inside
    /// the transaction.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Document _document;
        private bool _open;
        private bool _started;

        public Transaction(Document document)
        {
            _document = document;
        }

        public Transaction(Document document, string name) : this(document)
        {
        }

        public void Start()
        {
            _document.StartTransaction();
            _open = true;
            _started = true;
        }

        public void Start(string name) => Start();

        /// <summary>True once Start has succeeded, even after the transaction has ended.</summary>
        public bool HasStarted() => _started;

        public void Commit() => End(true);

        public void RollBack() => End(false);

        public void Dispose()
        {
            if (_open)
            {
                RollBack();
            }
        }

        private void End(bool commit)
        {
            if (!_open)
            {
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            }

            _document.EndTransaction(commit);
            _open = false;
        }
    }
}
