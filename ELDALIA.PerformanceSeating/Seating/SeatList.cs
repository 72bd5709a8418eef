using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Seating
{
    /// <summary>
    /// Holds seats that all share one width; Seat is the template used when more seats are added by
    /// quantity, and is null when the list was built empty.
    /// </summary>
    public class SeatList
    {
        public IList<Seat> Seats { get; private set; }
        public Seat Seat { get; private set; }

        public int Count { get { return Seats.Count(); } private set {; } }
        /// <summary>
        /// Sum of all seat widths, e.g. three seats of width 1.5 give 4.5; recomputed on every
        /// read.
        /// </summary>
        public double Length
        {
            get
            {
                double temp = 0; foreach (Seat x in Seats) { temp += x.Width; } return temp;
            }

            private set { ; }
        }
        /// <summary>
        /// Null when there is no template seat, so an empty list reports no width rather than zero.
        /// </summary>
        public double? Width
        {
            get
            {
                double? temp = null;
                if (Seat != null) { temp = Seat.Width; }
                return temp;
            }
            private set {; }
        }
        
        public double PercOfTotal { get; private set; }
        public SeatList()
        {
            Seat = null;
            InitializeSeats(null, 0);
        }
        /// <summary>
        /// The list passed in is kept, not copied, so later adds and removes change the caller's
        /// list too.
        /// </summary>
        public SeatList(IList<Seat> seats)
        {
            if (!AreSeatsIdentical(seats)) // check if seats are identical - if not throw exception
            {
                throw new Exception("Seats in seatlist must be the same size");
            }
            if (seats.Count() == 0) { // check if seat count in seats is zero
                Seat = null; // if zero, set seat to null
            }
            else
            {
                Seat = seats[0]; // otherwise, set seat to first seat in seats
            }
            Seats = seats; // set seatlist with seats
        }

        public SeatList(Seat seat)
        {
            InitializeSeats(seat, 1);
        }
        public SeatList(Seat seat, int seatQty)
        {
            InitializeSeats(seat, seatQty);
        }

        /// <summary>
        /// Each seat is a clone of the template, so changing one seat does not change the others; a
        /// zero quantity yields an empty list that still keeps the template.
        /// </summary>
        private void InitializeSeats(Seat seat, int seatQty)
        {
            if (seatQty < 0) { throw new Exception("Seat quantity cannot be negative"); }
            IList<Seat> temp = new List<Seat> { }; // initialize seat list
            for (int i = 0; i < seatQty; i++) // cycle through the seat count
            {
                temp.Add(seat.Clone()); // add seat to seat list
            }

            if (!AreSeatsIdentical(temp)) // check to see if seats are identical - if not throw exception
            {
                throw new Exception("Seats in seatlist must be the same size");
            }
            Seat = seat;
            Seats = temp; // set seat list
        }

        /// <summary>
        /// An empty list counts as identical, since it has no distinct widths.
        /// </summary>
        private static bool AreSeatsIdentical(IList<Seat> seats)
        {
            IList<double> widths = new List<double> { };
            foreach (Seat s in seats)
            {
                widths.Add(s.Width);
            }
            if (widths.Distinct().Count() > 1) // more than one distinct width - return false
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the constructors, the seat's width is not checked against the existing seats
        /// here.
        /// </summary>
        public void AddSeats(Seat seat, int seatQty)
        {
            if (seatQty < 0) { throw new Exception("Seat quantity cannot be negative"); }
            for (int i = 0; i < seatQty; i++)
            {
                Seats.Add(seat.Clone());
            }
        }

        /// <summary>
        /// Adds the other list's seat objects themselves, not clones, so both lists then share
        /// them.
        /// </summary>
        public void AddSeats(SeatList sl)
        {
            if (sl.Count > 0)
            {
                for (int i = 0; i < sl.Count; i++)
                {
                    Seats.Add(sl.Seats[i]);
                }          
            }
        }

        public void AddSeats(int seatQty)
        {
            if (seatQty < 0) { throw new Exception("Seat quantity cannot be negative"); }
            if (Seat == null) { throw new Exception("Cannot add seat"); }
            for (int i = 0; i < seatQty; i++)
            {
                Seats.Add(Seat.Clone());
            }
        }

        /// <summary>
        /// Always removes the last seat; returns false rather than throwing when the list is empty.
        /// </summary>
        public bool RemoveSeat()
        {
            if (Seats.Count > 0)
            {
                int index = Seats.Count() - 1;
                Seats.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists with no template seat are skipped, so lists built empty add nothing to the totals.
        /// </summary>
        public static SeatList GetTotals(IList<SeatList> sll)
        {
            SeatList result = new SeatList();
            foreach (SeatList item in sll)
            {
                if (item.Seat != null)
                {
                    result.AddSeats(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Negative values are ignored and the previous percentage is kept.
        /// </summary>
        public void SetPercTotal(double perc)
        {
            if (perc >= 0)
            {
                PercOfTotal = perc;
            }
        }

        /// <summary>
        /// Converts one source seat into a clone of the destination's template, so the seat takes
        /// on the destination width; any exception, including an empty source, comes back as false.
        /// </summary>
        public static bool Translate(SeatList source, SeatList destination)
        {
            try
            {
                if (source.Count < 1) { throw new Exception("No Source Seats to translate"); } // check if source seats exists - if not throw exception

                if (destination.Seat == null) { return false; } // check if destination seats has a seat - if not return false

                Seat seat = destination.Seat; // get destination seat

                if (source.RemoveSeat()) // remove seat from source - if successful add seat to destination and return true
                {
                    destination.AddSeats(seat, 1); // add new seat to destination
                    return true; // return true
                }
                return false; // translation was not successful
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reports false if any single step failed, but steps that succeeded are not rolled back.
        /// </summary>
        public static bool Translate(SeatList source, SeatList destination, int qty)
        {
            bool result = true;
            if (source.Count < qty) { throw new Exception("Quantity exceeds seats"); }
            for(int i=0;i<qty;i++)
            {
                if (!Translate(source, destination))
                {
                    result = false; 
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike Translate, the added seat is a clone of the seat removed from the source, so it
        /// keeps the source width; the destination must still have a template seat.
        /// </summary>
        public static bool Move(SeatList source, SeatList destination)
        {
            try
            {
                if (source.Count < 1) { throw new Exception("No Source Seats to move"); } // check if source seats exists - if not throw exception

                if (destination.Seat == null) { return false; } // check if destination seats has a seat - if not return false

                Seat seat = source.Seats[source.Count - 1]; // get the source seat that is removed

                if (source.RemoveSeat()) // remove seat from source - if successful add seat to destination and return true
                {
                    destination.AddSeats(seat, 1); // add new seat to destination
                    return true; // return true
                }
                return false; // movement was not successful
            }
            catch
            {
                return false;
            }
        }

        public static bool Move(SeatList source, SeatList destination, int qty)
        {
            bool result = true;
            if (source.Count < 1) { throw new Exception("No Source Seats to move"); }
            if (source.Count < qty) { throw new Exception("Quantity exceeds seats"); }
            for (int i = 0; i < qty; i++)
            {
                if (!Move(source, destination))
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
