using System.Windows.Forms;

namespace ELDALIA.PBUtils.UI
{
    /// <summary>
    /// Shows the wait cursor from construction until Dispose (the end of a using block), when
    /// the old cursor returns.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _oldCursor;

        public WaitCursor()
        {
            _oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = _oldCursor;
        }
    }
}
