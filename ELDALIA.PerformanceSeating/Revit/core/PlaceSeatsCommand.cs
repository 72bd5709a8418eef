using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Places seats along the selected row references within a single transaction, from the pane's
    /// seat properties, seat location and seat types pages; made the way the row update is.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class PlaceSeatsCommand : UpdateRowCommand
    {
        public new static string GetPath()
        {
            return typeof(PlaceSeatsCommand).FullName;
        }

        protected override string Name => "Place Seats";

        protected override bool? Run(UIDocument uiDoc)
        {
            var doc = uiDoc.Document;
            var rowReferences = RowReference.UserSelectRowReferences(uiDoc, SeatPropertiesPageViewModel.CurrentViewModel.SelectedFocusPoint);
            if (rowReferences == null)
                return null;

            // Rows are grouped by their direction and each group sorted from the focus point, then
            // identified from the seat location page's next row on.
            var rowCalcParameters = new RowCalcParameters().GetUiParameters();
            var sortedRowReferences = new[] { RowOrientation.Horizontal, RowOrientation.Vertical, RowOrientation.Oblique }
                .SelectMany(orientation => RowReferenceCmds.SortRowReferences(RowReferenceCmds.GetRowReferencesByGroup(rowReferences, orientation)))
                .ToList();
            RowReferenceCmds.AddLocationDataToRow(sortedRowReferences, rowCalcParameters, doc);

            var seatSizes = new SeatCalcParameters().GetUiParameters(doc).SeatSizes;
            // A row can't be laid out to the best fit: each row, calculated as the page says,
            // takes the parity that leaves the least of it unused, and is raised as the page says.
            var parities = rowCalcParameters.Parity == RowParity.BestFit ? new[] { RowParity.Even, RowParity.Odd } : new[] { rowCalcParameters.Parity };
            var rows = sortedRowReferences
                .Select(rowReference => parities.Select(parity => Calculate(new RevitRow(rowReference, parity, seatSizes), rowCalcParameters)).OrderBy(row => row.RemRowLength).First())
                .ToList();
            rows.ForEach(row => SeatReplacementPlacer.SetElevation(row, rowCalcParameters));
            return RowReferenceCmds.ApplySeatNumberToRows(rows, rowCalcParameters).All(row => row.PlaceSeats());
        }

        /// <summary>The seat location page offers the next row, in a section the document holds.</summary>
        protected override void TransactionEnded()
        {
            SeatLocationPageViewModel.CurrentViewModel.UpdatePlanAreaCombo();
        }

        private static RevitRow Calculate(RevitRow row, RowCalcParameters rowCalcParameters)
        {
            row.SetPlanCalc(rowCalcParameters.PlanCalculation);
            row.Sort(rowCalcParameters.SortOrder);
            return row;
        }
    }
}
