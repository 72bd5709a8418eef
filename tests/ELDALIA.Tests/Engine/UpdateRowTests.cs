using Autodesk.Revit.DB;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Engine
{
    /// <summary>
    /// Update Row below its dialog (a WPF window): the row read by the validator, recomputed by
    /// UpdateRowCalculator with the dialog's choices, or kept as it is (the manager's respace
    /// list), and placed again by SeatReplacementPlacer. Rows have 2 in of standard.
    /// </summary>
    public class UpdateRowTests
    {
        [Fact]
        public void AnOverfullRowIsNarrowedFromItsEndsAndPlacedAgain()
        {
            Document doc = EngineRows.Open();
            // Four 22 in seats are 90 in on a 85 in row.
            RowReference row = EngineRows.PlaceRow(doc, 20, 85, "22,22,22,22");
            IList<FamilyInstance> before = EngineRows.Seats(doc, row);
            ReplacementRowData rowData = EngineRows.Select(doc, row, 0);

            var calculator = new UpdateRowCalculator(doc, adjustWidths: true, allowSeatCountChange: false, preserveRowParity: true);

            Assert.Equal("20,20,22,20", EngineRows.Fit(doc, rowData, calculator.Calculate(rowData)));
            Assert.All(before, seat => Assert.Null(doc.GetElement(seat.Id)));
        }

        [Fact]
        public void WithoutAPreselectionTheSeatsArePickedAndNoPickCancels()
        {
            Document doc = EngineRows.Open();
            IList<FamilyInstance> seats = EngineRows.Seats(doc, EngineRows.PlaceRow(doc, 20, 85, "20,20,20,20"));
            var validator = new SeatReplacementValidator(AddInSession.UiDoc);
            // The pick filter leaves out what is not a seat, here the focus point.
            ElementId focusPoint = FocusPoint.GetFocusPointsFromDocument(doc).Single().Family.Id;
            AddInSession.UiDoc.Selection.QueueElements(seats[3].Id, focusPoint, seats[1].Id);

            Assert.Equal([seats[3], seats[1]], validator.GetSelectedSeats());
            Assert.Null(validator.GetSelectedSeats());
        }

        [Theory]
        [InlineData(false, false, false, 85, "22,22,22,22", null)] // a row that cannot fit
        [InlineData(false, true, false, 85, "22,22,22,22", "22,22,22")] // seats go from the HR end
        [InlineData(false, true, true, 85, "22,22,22,22", "22,22")] // and one more to keep the parity
        [InlineData(false, true, true, 121, "P,20,20,P", "P,20,20")] // a pair is two seats: the parity holds
        [InlineData(false, true, true, 170, "20,20,P,P,P,20", "20,P,P,P")] // the seat taken for the parity is a single, not a pair
        [InlineData(true, true, false, 96, "20,20,20", "22,20,22,22")] // widened from the middle, then filled
        public void TheRowIsFittedByTheDialogsChoicesAroundItsUserLockedSeat(bool adjustWidths, bool allowSeatCountChange, bool preserveRowParity, double inches, string seats, string expected)
        {
            Document doc = EngineRows.Open();
            RowReference row = EngineRows.PlaceRow(doc, 20, inches, seats);
            EngineRows.Lock(doc, EngineRows.Seats(doc, row)[1]);
            ReplacementRowData rowData = EngineRows.Select(doc, row, 0);

            var calculator = new UpdateRowCalculator(doc, adjustWidths, allowSeatCountChange, preserveRowParity);

            Assert.Equal(expected, EngineRows.Fit(doc, rowData, calculator.Calculate(rowData)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UserLockedSeatsAreLockedAgainWhenTheRowIsPlaced(bool respace)
        {
            Document doc = EngineRows.Open();
            // 84 in of seats on a 90 in row only respace; on 85 in they are narrowed.
            RowReference row = EngineRows.PlaceRow(doc, 20, respace ? 90 : 85, "20,22,20,20");
            EngineRows.Lock(doc, EngineRows.Seats(doc, row)[1]);
            ReplacementRowData rowData = EngineRows.Select(doc, row, 0);

            SeatReplacementResult result = respace ? EngineRows.Respace(rowData) : new UpdateRowCalculator(doc, true, true, true).Calculate(rowData);

            Assert.True(EngineRows.Place(doc, result, rowData));
            Assert.Equal([false, true, false, false], EngineRows.Seats(doc, row).Select(EngineRows.IsLocked));
        }

        [Fact]
        public void ARowWhosePlacementFailsKeepsItsSeats()
        {
            Document doc = EngineRows.Open();
            RowReference row = EngineRows.PlaceRow(doc, 20, 85, "20,20,20,20");
            ReplacementRowData rowData = EngineRows.Select(doc, row, 0);
            var unknown = new ReplacementSeatInfo { FamilyName = "PB_Fixed_Seat", TypeName = "Seat 30in", Width = 2.5, SeatGroupCount = 1 };

            Assert.False(EngineRows.Place(doc, SeatReplacementResult.Succeeded(row, "A", 1, 0, 1, [unknown]), rowData));

            Assert.Equal(rowData.Seats.Select(seat => seat.FamilyInstance.Id), EngineRows.Seats(doc, row).Select(seat => seat.Id));
        }
    }
}
