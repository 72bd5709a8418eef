using ELDALIA.PerformanceSeating.Seating;
using Xunit;

namespace ELDALIA.Tests.Seating
{
    public class RowPlanTests
    {
        public RowPlanTests() { TempSettings.Reset(); }

        // The job: a 30 ft row of 18", 20" and 22" seats planned by each calculation; the seats
        // counted by width in inches, and the length left over in inches.
        [Theory]
        [InlineData(PlanCalc.EvenDistribution, RowParity.Even, "18x6 20x6 22x6", 0)]
        [InlineData(PlanCalc.Default, RowParity.Even, "18x6 20x6 22x6", 0)]     // the user default
        [InlineData(PlanCalc.MaximumSeats, RowParity.Even, "18x20", 0)]
        [InlineData(PlanCalc.MaximumSeatSize, RowParity.Even, "22x16", 8)]
        [InlineData(PlanCalc.MinRemainingLength, RowParity.Odd, "18x10 20x9", 0)]
        [InlineData(PlanCalc.EvenDistribution, RowParity.Odd, "18x1 20x5 22x11", 0)]
        [InlineData(PlanCalc.CustomPercentDistribution, RowParity.Even, "18x8 20x2 22x8", 0)]
        public void EachCalculationFillsTheRow(PlanCalc planCalc, RowParity parity, string seats, double remainingInches)
        {
            IList<Seat> sizes = new List<Seat> { new TestSeat(18, .6), new TestSeat(20, .2), new TestSeat(22, .2) };

            TestRow row = new TestRow(30, parity, sizes, planCalc);

            Assert.Equal(seats, string.Join(" ", row.PlannedSeats.GroupBy(s => Math.Round(s.Width * 12)).OrderBy(g => g.Key).Select(g => g.Key + "x" + g.Count())));
            Assert.Equal(remainingInches, Math.Round(row.RemRowLength * 12, 1));
        }

        // Room for the standards comes off the row before seats are fitted, and a row of placed
        // seats keeps the same allowance: 0.1 + 2 × (0.15 − 0.1) with end standards, 0.1 shared.
        [Theory]
        [InlineData(true, false, 4, 2.9)]
        [InlineData(false, true, 6, 0)]
        [InlineData(false, false, 6, 0.1)]
        public void StandardsAreTakenOffTheRow(bool hasEndStandard, bool isSharedStandard, int seats, double remaining)
        {
            Seat seat = new TestSeat(18, 0, 0.1, 0.15, hasEndStandard, isSharedStandard);

            TestRow row = new TestRow(9.1, RowParity.Even, new List<Seat> { seat }, PlanCalc.MaximumSeats);
            TestRow placed = new TestRow(9.1, row.PlannedSeats);

            Assert.Equal(seats, row.PlannedSeats.Count);
            Assert.Equal(remaining, row.RemRowLength);
            Assert.Equal(remaining, placed.RemRowLength);
            Assert.Equal(RowParity.Even, placed.Parity);
        }

        [Theory]
        [InlineData(30, RowParity.Even, new double[] { 18, 18 })]  // sizes must differ
        [InlineData(30, RowParity.Even, new double[0])]
        [InlineData(0, RowParity.Even, new double[] { 18 })]
        [InlineData(30, RowParity.BestFit, new double[] { 18 })]   // parity must be chosen first
        public void RowRefusesWhatItCannotPlan(double length, RowParity parity, double[] inches)
        {
            Assert.Throws<Exception>(() => new TestRow(length, parity, TestSeat.Sizes(inches), PlanCalc.EvenDistribution));
        }

        // A seat moves whole from a list with no template seat, such as a group's totals.
        [Fact]
        public void ASeatMovesFromAListWithoutATemplate()
        {
            SeatList totals = SeatList.GetTotals(new List<SeatList> { new SeatList(new TestSeat(18), 2) });
            SeatList wide = new SeatList(new TestSeat(22), 1);

            Assert.True(SeatList.Move(totals, wide));
            Assert.Equal(("18", "22,18"), (TestSeat.Inches(totals.Seats), TestSeat.Inches(wide.Seats)));
        }

        // The job: seats handed out in a sort order, widest in the centre by default.
        [Theory]
        [InlineData(SortOrder.Default, "18,18,22,22,22,22,18,18")]
        [InlineData(SortOrder.LargeCenter, "18,18,22,22,22,22,18,18")]
        [InlineData(SortOrder.SmallToLarge, "18,18,18,18,22,22,22,22")]
        [InlineData(SortOrder.LargeToSmall, "22,22,22,22,18,18,18,18")]
        [InlineData(SortOrder.Mixed, null)]
        public void GroupOrdersItsSeats(SortOrder order, string expected)
        {
            SeatListGroup group = new SeatListGroup(new List<SeatList> { new SeatList(new TestSeat(22), 4), new SeatList(new TestSeat(18), 4) });

            IList<Seat> seats = group.OrderBy(order);

            if (expected != null) { Assert.Equal(expected, TestSeat.Inches(seats)); }
            else { Assert.Equal("18,18,18,18,22,22,22,22", TestSeat.Inches(seats.OrderBy(s => s.Width))); }
        }
    }
}
