using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Engine
{
    /// <summary>
    /// Replace Seats below its dialog (a WPF window): the selected seats read by the validator,
    /// SeatReplacementCalculator with the dialog's type and choices and the manager's gap, and
    /// the row placed again by SeatReplacementPlacer. Rows have 2 in of standard.
    /// </summary>
    public class SeatReplacementTests
    {
        [Fact]
        public void ReplaceSeatsWithNothingSelectedAndThePickCancelledChangesNothing()
        {
            Document doc = EngineRows.Open();
            EngineRows.PlaceRow(doc, 20, 84, "20,20,20,20");
            int elements = new FilteredElementCollector(doc).OfClass(typeof(Element)).Count();

            Assert.Equal(Result.Cancelled, AddInSession.Click(new ReplaceSeatsCommand()));

            Assert.Equal(elements, new FilteredElementCollector(doc).OfClass(typeof(Element)).Count());
        }

        [Fact]
        public void TheSelectedSeatIsReplacedAndItsNeighboursNarrowedToFitTheRow()
        {
            Document doc = EngineRows.Open();
            // A 22 in seat with the default 3 in gap for a 20 in one makes 87 in on a 84 in row.
            RowReference row = EngineRows.PlaceRow(doc, 20, 84, "20,20,20,20");
            ReplacementRowData rowData = EngineRows.Select(doc, row, 1);

            SeatReplacementCalculator calculator = Calculator(doc, "22", adjustWidths: true, preserveRowParity: true);

            Assert.Equal("18,22,20,18", EngineRows.Fit(doc, rowData, calculator.Calculate(rowData)));
        }

        [Fact]
        public void AUserLockedNeighbourKeepsItsWidthSoTheReplacementTakesASeat()
        {
            Document doc = EngineRows.Open();
            // A 22 in seat with its 3 in gap for the 18 in one, beside a user-locked 20 in seat:
            // narrowing the others still leaves 83 in on a 82 in row.
            RowReference row = EngineRows.PlaceRow(doc, 20, 82, "20,18,20,20");
            EngineRows.Lock(doc, EngineRows.Seats(doc, row)[0]);
            ReplacementRowData rowData = EngineRows.Select(doc, row, 1);

            SeatReplacementCalculator calculator = Calculator(doc, "22", adjustWidths: true, preserveRowParity: false);

            Assert.Equal("20,22,22", EngineRows.Fit(doc, rowData, calculator.Calculate(rowData)));
        }

        [Theory]
        [InlineData("20,20,20,20", 86, -1, "1", "P", false, "20,P,20")] // a pair takes the seat on its right
        [InlineData("20,20,P,20", 102, -1, "1", "P", false, "20,P,20")] // a pair for a pair: one seat more
        [InlineData("20,20,P,20", 102, -1, "1", "P", true, "20,P")] // and one more to keep the parity
        [InlineData("20,20,20,20", 86, 1, "1,2", "P", true, "20,20,P")] // a user-locked seat leaves the selection
        [InlineData("20,20,20", 66, 2, "1", "P", true, "P,20")] // a user-locked seat is passed over
        [InlineData("20,20", 44, -1, "0,1", "P", true, null)] // two pairs find no seats to take
        [InlineData("20,20,20,20", 84, -1, "1", "22", true, null)] // a wider seat that cannot fit
        public void AtFixedWidthsReplacementTakesNeighboursAsTheRowsRulesAllow(string seats, double inches, int locked, string selected, string replacement, bool preserveRowParity, string expected)
        {
            Document doc = EngineRows.Open();
            RowReference row = EngineRows.PlaceRow(doc, 20, inches, seats);
            if (locked >= 0)
            {
                EngineRows.Lock(doc, EngineRows.Seats(doc, row)[locked]);
            }
            ReplacementRowData rowData = EngineRows.Select(doc, row, selected.Split(',').Select(int.Parse).ToArray());

            SeatReplacementCalculator calculator = Calculator(doc, replacement, adjustWidths: false, preserveRowParity);

            Assert.Equal(expected, EngineRows.Fit(doc, rowData, calculator.Calculate(rowData)));
        }

        /// <summary>The manager's calculator: the dialog's type and choices, and the default gap for imperial units.</summary>
        private static SeatReplacementCalculator Calculator(Document doc, string replacement, bool adjustWidths, bool preserveRowParity) =>
            new SeatReplacementCalculator(doc, EngineRows.Seat(doc, replacement).SeatFamilyType, adjustWidths,
                SeatGapData.GetDefault(UnitSystem.Imperial).GapDistance, preserveRowParity, allowSeatCountChange: true);
    }
}
