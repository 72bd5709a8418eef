/*
 * Combines several SeatLists, each of one seat width, and lays out their seats as one ordered
 * sequence. OrderBy picks the arrangement: ascending or descending by width, widest in the centre,
 * or shuffled. Default uses a static order shared by every instance, which SetDefault changes. The
 * returned list holds the same Seat objects as the lists, not copies, and the totals are read from
 * the lists on each access.
 */
using ELDALIA.PBUtils.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class SeatListGroup
    {
        #region Properties
        public IList<SeatList> SeatLists { get; private set; }
        public int TotalSeats
        {
            get
            {
                int temp = 0;
                foreach (SeatList sl in SeatLists)
                {
                    temp += sl.Count;
                }
                return temp;
            }
            private set { ; }
        }
        public double Length
        {
            // Built from GetTotals, which skips lists without a template seat, and rounded with
            // Utility.Round.
            get   { return Utility.Round(SeatList.GetTotals(SeatLists).Length); }
            private set { ; }
        }
        /// <summary>
        /// Static, so SetDefault changes the Default order for all groups at once.
        /// </summary>
        private static SortOrder _default = SortOrder.LargeCenter;
        #endregion

        public SeatListGroup(IList<SeatList> sl)
        {
            SeatLists = sl; // assign seat lists
        }

        /// <summary>
        /// An order not handled below yields an empty list.
        /// </summary>
        public IList<Seat> OrderBy(SortOrder order)
        {
            IList<Seat> result = new List<Seat> { };
            switch (order)
            {
                case SortOrder.Default:
                    result = SortByDefault();
                    break;
                case SortOrder.LargeCenter:
                    result = SortLargeCenter();
                    break;
                case SortOrder.LargeToSmall:
                    result = SortByLargeToSmall();
                    break;
                case SortOrder.SmallToLarge:
                    result = SortBySmallToLarge();
                    break;
                case SortOrder.Mixed:
                    result = SortMixed();
                    break;
            }
            return result;
        }
        internal static void SetDefault(SortOrder sort)
        {
            _default = sort;
        }
        private IList<Seat> SortByDefault()
        {
            return OrderBy(_default);
        }
        private IList<Seat> SortBySmallToLarge()
        {
            IList<Seat> result = new List<Seat> { };
            // LINQ OrderBy is stable, so lists of equal width keep their original order.
            foreach (SeatList sl in SeatLists.OrderBy(o => o.Seat.Width).ToList())
            {
                foreach (Seat seat in sl.Seats)
                {
                    result.Add(seat);
                }
            }
            return result;
        }
        private IList<Seat> SortByLargeToSmall()
        {
            IList<Seat> result = new List<Seat> { };
            // Reversing the ascending order means equal-width lists come out in the opposite of
            // their original order.
            foreach (SeatList sl in SeatLists.OrderBy(o => o.Seat.Width).Reverse().ToList())
            {
                foreach (Seat seat in sl.Seats)
                {
                    result.Add(seat);
                }
            }
            return result;
        }
        /// <summary>
        /// Example: widths 18 (a1..a3) and 20 (b1..b4) give halves 1 and 2; the first pass adds a1,
        /// b1, b2 and the second adds b3, b4, then a2, a3, giving a1 b1 b2 b3 b4 a2 a3 with the
        /// widest seats in the middle.
        /// </summary>
        private IList<Seat> SortLargeCenter()
        {
            IList<Seat> result = new List<Seat> { };
            IList<int> halfList = new List<int> { }; // stores half of the seat count of each seat list
            IList<SeatList> sl = SeatLists.OrderBy(o => o.Seat.Width).ToList();

            foreach (SeatList x in sl)
            {
                // Integer division puts the extra seat of an odd count in the right-hand half.
                halfList.Add(x.Count / 2);
            }

            for (int i = 0; i < sl.Count(); i++) // cycle seat lists (low to high)
            {
                for (int x = 0; x < halfList[i]; x++) // cycle up to half value seats in center starting from left
                {
                    result.Add(sl[i].Seats[x]);
                }
            }

            // Walking from the widest list down mirrors the first pass, so the narrow seats end up
            // at both outer ends.
            for (int j = sl.Count()-1; j >=0; j--) // cycle seat lists (high to low)
            {
                for (int y = halfList[j]; y < sl[j].Count; y++) // cycle from middle to extents on right
                {
                    result.Add(sl[j].Seats[y]);
                }
            }
            return result;
        }
        private IList<Seat> SortMixed()
        {
            IList<Seat> result = new List<Seat> { };
            foreach (SeatList sl in SeatLists)
            {
                foreach (Seat seat in sl.Seats)
                {
                    result.Add(seat);
                }
            }
            // Sorting on a new Guid for each seat shuffles the seats, so each call gives a
            // different order.
            return result.OrderBy(x => Guid.NewGuid()).ToList();
        }
    }
}
