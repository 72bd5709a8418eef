namespace ELDALIA.PBUtils.UI
{
    /// <summary>
    /// The toolkit's progress window with one message, stepped one at a time.
    /// </summary>
    public class ProgressForm : ELDALIA.MVVMToolkit.ProgressForms.ProgressForm
    {
        private readonly string _message;

        public ProgressForm(string title, string message, int count) : base(title, count)
        {
            _message = message;
            Reset(count, message);
        }

        public void Increment() => Update(_message, 1);
    }
}
