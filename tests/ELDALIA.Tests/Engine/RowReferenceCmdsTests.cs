/*
 * Tests RowReferenceCmds' grouping, sorting and seat numbering on lines drawn in the engine model.
 * Line draws a reference with the Tools command and wraps it in a RowReference tied to the
 * document's first focus point. The numbering theory places a numbered row, then renumbers a new
 * RevitRow using the location page's scheme.
 */
using Autodesk.Revit.DB;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Engine
{
    /// <summary>RowReferenceCmds on the row references and rows the add-in makes.</summary>
    public class RowReferenceCmdsTests
    {
        [Fact]
        public void RowsAreGroupedByTheDirectionOfTheirLinesAndSortedByTheirDistanceFromTheFocusPoint()
        {
            Document doc = EngineRows.Open();
            // The focus point is at (0, 30).
            IList<RowReference> rows = [Line(doc, -4, 20, 4, 20), Line(doc, -4, 25, 4, 25), Line(doc, 10, 0, 10, 10), Line(doc, -10, 0, -5, 5)];

            // The x = 10 line is vertical, the two lines of constant y are horizontal, and the
            // line from (-10, 0) to (-5, 5) is at 45 degrees, so it counts as oblique.
            Assert.Equal([rows[2]], RowReferenceCmds.GetRowReferencesByGroup(rows, RowOrientation.Vertical));
            Assert.Equal([rows[0], rows[1]], RowReferenceCmds.GetRowReferencesByGroup(rows, RowOrientation.Horizontal));
            Assert.Equal([rows[3]], RowReferenceCmds.GetRowReferencesByGroup(rows, RowOrientation.Oblique));
            Assert.Equal([rows[1], rows[0], rows[2], rows[3]], RowReferenceCmds.SortRowReferences(rows));
        }

        [Theory]
        [InlineData(SeatNumberSchemeType.NumericalSequential, true, "1,2,3,4")] // from the scheme's start
        [InlineData(SeatNumberSchemeType.UseExisting, true, "105,106,107,108")] // after the row's seats
        [InlineData(SeatNumberSchemeType.UseExisting, false, "101,102,103,104")] // no seat in the document
        public void RowsAreNumberedByTheSchemeOfTheLocationPage(SeatNumberSchemeType scheme, bool keepSeats, string expected)
        {
            Document doc = EngineRows.Open();
            // Placing the row already numbers its four seats 101 to 104.
            RowReference row = EngineRows.PlaceRow(doc, 20, 85, "20,20,20,20");
            if (!keepSeats)
            {
                // With the seats deleted, UseExisting has no numbers in the document to continue
                // from and starts at 101.
                RevitDocuments.Change(doc, () => EngineRows.Seats(doc, row).ToList().ForEach(seat => doc.Delete(seat.Id)));
            }
            _ = new SeatPropertiesPageViewModel();
            SeatLocationPageViewModel.CurrentViewModel.SelectedSeatNumberScheme = scheme == SeatNumberSchemeType.UseExisting
                ? new SeatNumberScheme { SchemeType = scheme }
                : SeatNumberScheme.GetSeatNumberScheme(scheme);
            RowCalcParameters parameters = RevitDocuments.Change(doc, () => new RowCalcParameters().GetUiParameters());
            // A new RevitRow built on the same reference with the 20 in type; UseExisting
            // continues after the placed 104, giving 105 to 108.
            var revitRow = new RevitRow(row, RowParity.Even, [EngineRows.Seat(doc, "20")]);

            RowReferenceCmds.ApplySeatNumberToRows([revitRow], parameters);

            Assert.Equal(expected, string.Join(",", revitRow.Seats.Select(seat => seat.SeatNumber.Description)));
        }

        private static RowReference Line(Document doc, double x0, double y0, double x1, double y1)
        {
            ModelCurve curve = EngineRows.PlaceReference(doc, new XYZ(x0, y0, 0), new XYZ(x1, y1, 0));
            // The RowReference is created inside a transaction on the first focus point.
            return RevitDocuments.Change(doc, () => new RowReference(curve, FocusPoint.GetFocusPointsFromDocument(doc).First()));
        }
    }
}
