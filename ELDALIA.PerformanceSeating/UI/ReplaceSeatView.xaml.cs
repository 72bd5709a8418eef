/*
 * Window for the Replace Seats question; the DialogWindow base wires OK and Cancel to
 * DialogResult.
 */
namespace ELDALIA.PerformanceSeating.UI
{
    public partial class ReplaceSeatView : DialogWindow
    {
        public ReplaceSeatView(ReplaceSeatViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
