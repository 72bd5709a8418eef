using ELDALIA.MVVMToolkit.DialogServices;
using ELDALIA.PerformanceSeating.Seating;

namespace ELDALIA.PerformanceRigging.Core
{
    /// <summary>
    /// The quantity and spacing of the copies of a lineset (DuplicateLinesetDialogView). The
    /// caller reads them back after the dialog closes; the quantity stays text until then.
    /// </summary>
    public class DuplicateLinesetDialogViewModel : BaseDialogViewModel
    {
        public DuplicateLinesetDialogViewModel(double spacing, int quantity, string title)
        {
            LinesetSpacingValue = spacing;
            LinesetQty = quantity.ToString();
            Title = title;
        }

        public string Title { get; }

        /// <summary>The venue of the lineset being copied.</summary>
        public Venue Venue { get; set; }

        public double LinesetSpacingValue { get; set; }

        public string LinesetQty { get; set; }
    }
}
