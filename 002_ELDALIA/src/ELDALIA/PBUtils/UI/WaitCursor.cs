using System.Windows.Forms;

namespace ELDALIA.PBUtils.UI
{
    /// <summary>
    /// Shows the wait cursor from construction; the old cursor returns only when the finalizer
    /// runs, which is not at a fixed time.
    /// </summary>
    public class WaitCursor
    {
        private readonly Cursor _oldCursor;

        public WaitCursor()
        {
            _oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        ~WaitCursor()
        {
            Cursor.Current = _oldCursor;
        }
    }
}
