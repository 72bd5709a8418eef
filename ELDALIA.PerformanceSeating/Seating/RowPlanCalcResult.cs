/*
 * Holds one seating layout for a row: the grouped seat lists, the unused row length, and the seat
 * total stored when the result is built. Seats are read back through SeatGroup in a chosen sort
 * order.
 */
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class RowPlanCalcResult
    {
        internal int SeatMaxLarge 
        { 
            get { return GetMaxLargeSeats();}
            private set { }
        }

        internal SeatListGroup SeatGroup { get; private set; }
        public double RemLength { get; private set; }
        public int TotalSeats { get; private set; }

        internal RowPlanCalcResult(SeatListGroup slg, double remlength)
        {
            SeatGroup = slg;
            RemLength = remlength;
            TotalSeats = slg.TotalSeats;
        }

        public IList<Seat> GetSeats()
        {
            return SeatGroup.OrderBy(SortOrder.Default);
        }

        public IList<Seat> GetSeats(SortOrder order)
        {
            return SeatGroup.OrderBy(order);
        }

        private int GetMaxLargeSeats()
        {
            // Lists are sorted by seat width ascending, so the last list is the widest size and
            // its count is the number of widest seats.
            List<SeatList> sl = SeatGroup.SeatLists.OrderBy(o => o.Seat.Width).ToList();
            return sl[sl.Count() - 1].Count;
        }
    }
}
