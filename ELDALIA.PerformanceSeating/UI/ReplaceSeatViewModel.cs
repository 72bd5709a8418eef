using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ELDALIA.MVVMToolkit.DialogServices;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.UI
{
    /// <summary>
    /// The Replace Seats question: the seat type that replaces the selected seats, offered from
    /// the types of the document's seat families that can be used as seats, and how the rows are
    /// to be adjusted.
    /// </summary>
    public class ReplaceSeatViewModel : BaseDialogViewModel
    {
        public string Message { get; }
        public IList<SeatFamilyType> SeatTypes { get; }
        public SeatFamilyType SelectedSeatType { get; set; }
        public bool AdjustWidthsToFit { get; set; }
        public bool PreserveRowParity { get; set; }
        public bool AllowSeatCountChange { get; set; }

        public ReplaceSeatViewModel(Document doc, int selectedSeatCount, int rowCount)
        {
            Message = $"{selectedSeatCount} seat(s) selected in {rowCount} row(s).";
            SeatTypes = SeatFamily.GetSeatFamiliesFromDocument(doc, true)
                .SelectMany(SeatFamilyType.GetSeatFamilyTypes)
                .Where(x => x.IsSelected)
                .ToList();
        }
    }
}
