using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.PerformanceSeating.UI
{
    /// <summary>
    /// The Update Row question: how rows that are too long or have room for more seats are to be
    /// adjusted.
    /// </summary>
    public class UpdateRowViewModel : BaseDialogViewModel
    {
        public string Message { get; }
        public bool AdjustWidthsToFit { get; set; }
        public bool AllowSeatCountChange { get; set; }
        public bool PreserveRowParity { get; set; }

        public UpdateRowViewModel(int shrinkRowCount, double maxExcessInches, int expandRowCount, double maxShortfallInches)
        {
            Message = $"{shrinkRowCount} row(s) too long, by up to {maxExcessInches:F2}\".\n" +
                      $"{expandRowCount} row(s) with room for more seats, up to {maxShortfallInches:F2}\" unused.";
        }
    }
}
