/*
 * Window for the Update Row question; the DialogWindow base sets DataContext and DialogResult from
 * its view model.
 */
namespace ELDALIA.PerformanceSeating.UI
{
    public partial class UpdateRowView : DialogWindow
    {
        public UpdateRowView(UpdateRowViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
