// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A part of the open transaction that can be undone on its own: RollBack, or disposing it
    /// still open, undoes what was changed since it started; Commit leaves that to the transaction.
    /// </summary>
    public class SubTransaction : IDisposable
    {
        private readonly Document _document;
        private (int Undo, ElementChanges Changes)? _start;

        public SubTransaction(Document document)
        {
            _document = document;
        }

        public void Start() => _start = _document.Mark();

        public void Commit() => End(false);

        public void RollBack() => End(true);

        public void Dispose()
        {
            if (_start is not null)
            {
                RollBack();
            }
        }

        private void End(bool undo)
        {
            if (_start is null)
            {
                throw new Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            }

            if (undo)
            {
                _document.UndoTo(_start.Value);
            }
            _start = null;
        }
    }
}
