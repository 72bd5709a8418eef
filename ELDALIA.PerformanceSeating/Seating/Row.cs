/*
 * Models an abstract row of seats of a given length whose contents come from one of two sources: a
 * pre-built seat list, or a layout computed by RowPlanCalcs from a set of distinct seat sizes. The
 * static default calculation and sort order are shared by every row, and subclasses fill them in
 * through SetDefaults. For computed rows, the constructor validates the sizes and works out the
 * standard allowance from the first size. It then calls SetPlanCalc, which rebuilds the
 * calculations and stores the chosen SeatGroup and RemRowLength. SetSeatSizes, SetLength and Sort
 * each store their value and then rerun SetPlanCalc with the current calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Seating
{
    public abstract class Row
    {
        /// <summary>
        /// Length left over after seats and standards. It is set from the pre-built seat widths or
        /// from the calculation result, and is rounded only when read.
        /// </summary>
        private double _remRowLength;
        private double _length;
        /// <summary>
        /// These two statics are shared by every Row instance of every subclass. A constructor
        /// calls SetDefaults while either of them still equals Default.
        /// </summary>
        private static PlanCalc _defaultPlanCalc;
        private static SortOrder _defaultSortOrder;
        /// <summary>
        /// When this is non-null, Seats returns it instead of the calculated group, and
        /// IsPreBuiltSeatMode reports true.
        /// </summary>
        private IList<Seat> _preBuiltSeats;
        
        public static PlanCalc DefaultPlanCalc
        {
            get { return _defaultPlanCalc; }
            set { _defaultPlanCalc = value; }
        }

        public static SortOrder DefaultSortOrder 
        { 
            get { return _defaultSortOrder; } 
            set { _defaultSortOrder = value; } 
        }

        public PlanCalc CurrentPlanCalc { get; private set; }
        public SortOrder CurrentSortOrder { get; private set; }
        public IList<Seat> SeatSizes { get; protected set; }
        public double StandardAddLength { get; protected set; }
        public double Length 
        { 
            // The stored value keeps full precision, and only the reported value is rounded to
            // SystemSettings.PlanRound places.
            get { return Math.Round(_length, SystemSettings.PlanRound); } 
            protected set 
            {
                // This rejects zero and negative lengths before anything is recalculated, so
                // SetLength(0) throws and leaves the existing plan untouched.
                if (value <= 0) { throw new System.Exception("Length Must Be Greater Than 0"); }
                _length = value; 
            } 
        }
        public RowParity Parity { get; protected set; }
        internal RowPlanCalcs Calculations { get; private set; }
        protected SeatListGroup SeatGroup { get; private set; }
        protected virtual IList<Seat> Seats
        {
            get 
            {
                // Pre-built seats take precedence. Otherwise the calculated group is re-ordered by
                // CurrentSortOrder on every read.
                if (_preBuiltSeats != null) { return _preBuiltSeats; }
                else if (SeatGroup != null) { return SeatGroup.OrderBy(CurrentSortOrder); }
                else { return null; }
            }
        }
        public bool IsPreBuiltSeatMode
        {
            get { return _preBuiltSeats != null; }
        }
        public double RemRowLength
        {
            get { return Math.Round(_remRowLength, SystemSettings.PlanRound); }
            protected set { _remRowLength = value; }
        }
        public bool IsValidRowLength
        {
            get { return CheckIsValidRowLength(); }
        }
        public IList<RowError> RowErrors { get;}

        /// <summary>
        /// Static defaults are filled in by the subclass before the first row is built, as long as
        /// either one is still Default.
        /// </summary>
        protected Row(double length, RowParity rowParity, IList<Seat> seatSizes)
        {
            if ((DefaultPlanCalc == PlanCalc.Default) || (DefaultSortOrder == SortOrder.Default)) { SetDefaults(); }
            // This copies the static defaults into CurrentSortOrder and CurrentPlanCalc wherever
            // they still equal Default. SetDefaults must therefore run first.
            SetCurrentCalcs();
            // This receives DefaultPlanCalc, which SetDefaults may have just filled in, so the
            // first plan is calculated before the constructor returns.
            InitializeConstructor(length, rowParity, seatSizes, DefaultPlanCalc);
            RowErrors = new List<RowError>();
        }
        protected Row(double length, RowParity rowParity, IList<Seat> seatSizes, PlanCalc planCalc)
        {
            if ((DefaultPlanCalc == PlanCalc.Default) || (DefaultSortOrder == SortOrder.Default)) { SetDefaults(); }
            SetCurrentCalcs();
            InitializeConstructor(length, rowParity, seatSizes, planCalc);
            RowErrors = new List<RowError>();
        }
        protected Row(double length, IList<Seat> preBuiltSeats)
        {
            if ((DefaultPlanCalc == PlanCalc.Default) || (DefaultSortOrder == SortOrder.Default)) { SetDefaults(); }
            SetCurrentCalcs();
            Length = length;
            // A pre-built row takes its parity from its seat count and skips the calculations
            // entirely.
            Parity = preBuiltSeats.Count % 2 == 0 ? RowParity.Even : RowParity.Odd;
            _preBuiltSeats = preBuiltSeats;
            // For an empty list, StandardAddLength stays 0, and the row reports Even parity with
            // no seats.
            if (preBuiltSeats.Count > 0) { StandardAddLength = GetStandardAddLength(preBuiltSeats[0]); }
            // For example, three seats of width 20 in a row of length 70 with a standard allowance
            // of 4 give RemRowLength = 70 - 60 - 4 = 6.
            double seatWidths = 0;
            foreach (Seat s in preBuiltSeats) { seatWidths += s.Width; }
            // Standard widths are worked out from the first seat only.
            RemRowLength = length - seatWidths - StandardAddLength;
            RowErrors = new List<RowError>();
        }

        protected abstract void SetDefaults();

        /// <summary>
        /// This stores the mode, rebuilds Calculations, reads the matching RowPlanCalcs property
        /// (each read computes a fresh layout), and then keeps that layout's group and leftover
        /// length.
        /// </summary>
        public RowPlanCalcResult SetPlanCalc(PlanCalc planCalc)
        {
            RowPlanCalcResult result = null;
            CurrentPlanCalc = planCalc;
            UpdateCalculations();
            switch (planCalc)
            {
                case PlanCalc.CustomPercentDistribution:
                    result = Calculations.CustomPercDistribution;
                    break;
                case PlanCalc.EvenDistribution:
                    result = Calculations.EvenDistribution;
                    break;
                case PlanCalc.MaximumSeats:
                    result = Calculations.MaxSeats;
                    break;
                case PlanCalc.MaximumSeatSize:
                    result = Calculations.MaxSeatSize;
                    break;
                case PlanCalc.MinRemainingLength:
                    result = Calculations.MinRemLength;
                    break;
                case PlanCalc.Default:
                    // This recursion can't loop, because Default is rejected as the default value.
                    if (DefaultPlanCalc == PlanCalc.Default) { throw new System.Exception("Default calculation cannot be set to Default enumeration"); }
                    // The recursive call sets CurrentPlanCalc to the resolved default and rebuilds
                    // Calculations again. The outer call then stores the same result a second
                    // time.
                    result = SetPlanCalc(DefaultPlanCalc);
                    break;
            }
            // If planCalc is not one of the listed values, result stays null and this line throws.
            SeatGroup = result.SeatGroup;
            RemRowLength = result.RemLength;
            return result;
        }

        public static void SetDefaultCalc(PlanCalc planCalc)
        {
            // Unlike assigning the DefaultPlanCalc property directly, this refuses Default.
            if (planCalc == PlanCalc.Default) { throw new System.Exception("Default calculation cannot be set to Default enumeration"); }
            DefaultPlanCalc = planCalc;
        }

        public static void SetDefaultSort(SortOrder sortOrder)
        {
            // Unlike assigning the DefaultSortOrder property directly, this refuses Default.
            if (sortOrder == SortOrder.Default) { throw new System.Exception("Default sort order cannot be set to Default enumeration"); }
            DefaultSortOrder = sortOrder;
        }

        /// <summary>
        /// Setting sizes, length or sort order recalculates the plan immediately, using the current
        /// calculation.
        /// </summary>
        public void SetSeatSizes(IList<Seat> seats)
        {
            SeatSizes = seats;
            SetPlanCalc(CurrentPlanCalc);
        }
        
        public void SetLength(double length)
        {
            // The setter validates first, so an invalid length throws before SetPlanCalc runs.
            Length = length;
            SetPlanCalc(CurrentPlanCalc);
        }

        public void Sort(SortOrder sortOrder)
        {
            // Seats already orders the group on read, but the plan is still recalculated here.
            CurrentSortOrder = sortOrder;
            SetPlanCalc(CurrentPlanCalc);
        }

        public abstract bool PlaceSeats();

        private void UpdateCalculations()
        {
            // Room for the standards is taken off the length before seats are fitted. The
            // constructor instead builds Calculations from the full length, but SetPlanCalc
            // rebuilds it at once.
            double length = Length - StandardAddLength;
            // For example, a Length of 100 with a StandardAddLength of 4 gives the calculations a
            // length of 96. RowPlanCalcs throws here if Parity is BestFit.
            Calculations = new RowPlanCalcs(SeatSizes,length,Parity);
        }

        private void InitializeConstructor(double length, RowParity rowParity, IList<Seat> seatSizes, PlanCalc planCalc)
        {
            try
            {
                // This returns 0 when two seats have the same width and -1 when the list is empty.
                if (CheckDistinctSeatSizes(seatSizes) == 0) { throw new Exception("Seat sizes must be distinct"); }
                if (CheckDistinctSeatSizes(seatSizes) == -1) { throw new Exception("No acceptable seat sizes found.  Program cannot continue"); }
                StandardAddLength = GetStandardAddLength(seatSizes[0]);
                Length = length;
                Parity = rowParity;
                SeatSizes = seatSizes;
                Calculations = new RowPlanCalcs(SeatSizes, Length, Parity);
                SetPlanCalc(planCalc);
            }
            catch (System.Exception) { throw; }
        }
        
        private void SetCurrentCalcs()
        {
            // For example, if DefaultSortOrder was set to some concrete order and CurrentSortOrder
            // still equals Default, the row takes that concrete order.
            if (CurrentSortOrder == SortOrder.Default) { CurrentSortOrder = _defaultSortOrder; }
            if(CurrentPlanCalc == PlanCalc.Default) { CurrentPlanCalc = _defaultPlanCalc; }
        }

        private double GetStandardAddLength(Seat seat)
        {
            double standardAddLength = 0;
            if (seat.HasEndStandard) // most common standard
            {
                // For example, a standard of 2 and an end standard of 3 give 2 + (3-2)*2 = 4.
                standardAddLength = seat.StandardWidth + ((seat.EndStandardWidth - seat.StandardWidth) * 2);
            }
            else if(seat.IsSharedStandard)
            {
                // A shared standard adds a single standard width. A seat with neither flag adds
                // nothing, so the allowance is 0.
                standardAddLength = seat.StandardWidth;
            }
            return standardAddLength;
        }

        private int CheckDistinctSeatSizes(IList<Seat> seats)
        {
            int isDistinct = -1;  // -1 set to identify when no valid sizes available
            IList<double> seatSizes = new List<double>();
            foreach (Seat p in seats) { seatSizes.Add(p.Width); }
            if (seatSizes.Count() > 0)
            {
                isDistinct = 0;
                // This compares the number of distinct widths with the seat count. For example,
                // widths 18, 20 and 20 give 2 against 3, so the result is 0.
                if (seatSizes.Distinct().Count() == seats.Count()) { isDistinct = 1; }
            }
            return isDistinct;
        }

        private bool CheckIsValidRowLength()
        {
            // This throws if there are neither pre-built seats nor a calculated group.
            return Seats.Count > 0;
        }
    }
}
