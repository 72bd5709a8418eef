/*
 * Lays out seats of several widths along a row of a given length and offers alternative layouts,
 * each recomputed every time its property is read. Seat sizes are sorted narrowest first, and
 * every list index follows that order. The index-based method fills half the row (less one middle
 * seat for odd rows) with a preferred size, repeats that half, adds the middle seat, and then
 * spends leftover length by moving seats to wider sizes. The percentage method starts instead from
 * each size's share of the half.
 */
using ELDALIA.PBUtils.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Seating
{
    internal class RowPlanCalcs
    {
        internal IList<Seat> SeatSizes { get; private set; }
        internal double Length { get; private set; }
        internal RowParity RowParity { get; private set; }
        /// <summary>
        /// Tries every size as the preferred size and keeps the layout with the least unused
        /// length. The sort is stable, so ties go to the narrowest preferred size.
        /// </summary>
        internal RowPlanCalcResult MinRemLength 
        { 
            get { return CalcByMinRemLength(); }
            private set { }
        }
        /// <summary>
        /// Keeps the layout with the most seats, and ties go to the larger preferred index. The
        /// widest size is tried only when it is the only size, and with no sizes CalcByIndex(0)
        /// throws.
        /// </summary>
        internal RowPlanCalcResult MaxSeats
        {
            get { return CalcMaxSeats(); }
            private set { }
        }
        /// <summary>
        /// Tries every size as preferred and keeps the layout with the most seats of the widest
        /// size.
        /// </summary>
        internal RowPlanCalcResult MaxSeatSize
        {
            get { return CalcMaxSeatSize(); }
            private set { }
        }
        internal RowPlanCalcResult EvenDistribution
        {
            // Each size gets an equal 1/n share. With three sizes the sum is 0.999..., which still
            // rounds to 1 in CalcByPerc's check.
            get { return CalcByPerc(GetEqualSeatPerc()); }
            private set { }
        }
        internal RowPlanCalcResult CustomPercDistribution
        {
            get 
            {
                // Uses each seat's own Perc. The shares must total 1 to four decimals, or
                // CalcByPerc returns an empty layout.
                IList<SeatForPerc> percs = new List<SeatForPerc>();
                foreach (Seat o in SeatSizes) { percs.Add(new SeatForPerc(o)); }
                return CalcByPerc(percs); 
            }
            private set { }
        }

        internal RowPlanCalcs(IList<Seat> seatSizes, double length, RowParity rowParity)
        {
            // Sorting ascending lets later steps treat index i+1 as the next wider size. BestFit
            // is refused because each layout must know whether a middle seat exists.
            SeatSizes = seatSizes.OrderBy(o => o.Width).ToList();
            Length = length;
            if (rowParity == RowParity.BestFit) { throw new Exception("Calculation requires row parity to be even or odd"); }
            RowParity = rowParity;
        }

        private RowPlanCalcResult CalcByMinRemLength()
        {
            IList<RowPlanCalcResult> results = new List<RowPlanCalcResult>();
            for (int i=0; i < SeatSizes.Count(); i++)
            {
                results.Add(CalcByIndex(i));
            }
            return results.OrderBy(o => o.RemLength).ToList()[0];
        }

        private RowPlanCalcResult CalcMaxSeats()
        {
            IList<RowPlanCalcResult> results = new List<RowPlanCalcResult>();
            if (SeatSizes.Count() > 1)
            {
                for (int i = 0; i < (SeatSizes.Count() - 1); i++)
                {
                    results.Add(CalcByIndex(i));
                }
            }
            else { results.Add(CalcByIndex(0)); }
            List<RowPlanCalcResult> sorted = results.OrderBy(o => o.TotalSeats).ToList();
            return sorted[sorted.Count() - 1];
        }

        private RowPlanCalcResult CalcMaxSeatSize()
        {
            IList<RowPlanCalcResult> results = new List<RowPlanCalcResult>();
            if (SeatSizes.Count() > 1)
            {
                for (int i = 0; i < (SeatSizes.Count()); i++)
                {
                    results.Add(CalcByIndex(i));
                }
            }
            else { results.Add(CalcByIndex(0)); }
            List<RowPlanCalcResult> sorted = results.OrderBy(o => o.SeatMaxLarge).ToList();
            return sorted[sorted.Count() - 1];
        }

        /// <summary>
        /// Builds one layout with SeatSizes[prefIndex] as the main size. It throws for any index
        /// outside the sorted list.
        /// </summary>
        private RowPlanCalcResult CalcByIndex(int prefIndex)
        {
            int maxIndex = SeatSizes.Count() - 1;
            if ((prefIndex < 0) || (prefIndex > maxIndex))
            {
                throw new Exception("Preferred Seat Index Out of Range");
            }
            double prefSeatSize = SeatSizes[prefIndex].Width;
            double preferredLength = Length;
            // Works on half the row, and an odd row first reserves one preferred seat for the
            // middle. Example: length 100 with preferred width 5 on an odd row gives (100 - 5) / 2
            // = 47.5, so 9 seats fit in each half.
            if (RowParity == RowParity.Even) { preferredLength /= 2; }
            else { preferredLength = (preferredLength - prefSeatSize) / 2; }
            //////////////Create initial SeatListGroup///////////////
            IList<SeatList> newlists = new List<SeatList>();
            for (int i = 0; i <= maxIndex; i++) { newlists.Add(new SeatList(SeatSizes[i], 0)); }
            SeatListGroup slg = new SeatListGroup(newlists);
            IList<SeatList> seatLists = slg.SeatLists;
            //////////////Calc Spaces Only If Room For Single Seat///////
            if (Convert.ToInt32(Math.Floor(Length / prefSeatSize)) > 0)
            {
                //////////////Start with Preferred Seat Size/////////////////
                int seatCount = Convert.ToInt32(Math.Floor(preferredLength / prefSeatSize));
                // Reached only when one preferred seat fits the whole row; otherwise the lists
                // stay empty and RemLength equals Length. seatCount is the floor of the half
                // length divided by the preferred width.
                seatLists[prefIndex].AddSeats(SeatSizes[prefIndex], seatCount);
                //////////////Ensure Next Smaller Seats Are Larger Than Small Margin ////////
                int indexShift = prefIndex;
                SeatList narrowerSeats = new SeatList();
                if (indexShift > 0)
                {
                    // Checks whether the next narrower size could hold one seat more than the
                    // preferred count within the half. If the rounded spare length is positive,
                    // Translate is called from the preferred list to the narrower one, that list
                    // gets one extra seat, and filling starts from the narrower index.
                    narrowerSeats = new SeatList(SeatSizes[indexShift - 1], seatLists[indexShift].Count + 1);
                    if (Utility.Round(preferredLength - narrowerSeats.Length) > 0)
                    {
                        indexShift--;
                        SeatList.Translate(seatLists[indexShift + 1], seatLists[indexShift], seatLists[indexShift + 1].Count);
                        seatLists[indexShift].AddSeats(SeatSizes[indexShift], 1);
                    }
                }
                ////////////// Fill Spaces Left Over To Preferred Seat ///////////
                FillSpacesByIndex(seatLists, indexShift, maxIndex, preferredLength);
                ////////////////Remove Unused SLGs ////////////////////
                foreach (SeatList sl in seatLists) { sl.AddSeats(sl.Seat, sl.Count); }

                //////////////Add Middle Seat and Spaces//////////////////
                if (RowParity == RowParity.Odd) { seatLists[prefIndex].AddSeats(1); }
                // Before this call, each list's own count was passed to AddSeats so the half
                // layout covers both sides, and an odd row gained its middle seat. Filling now
                // runs from the narrowest size over the full length.
                FillSpacesByIndex(seatLists, 0, maxIndex, Length);
            }
            //////////////Check If Seats Are Remaining//////////////////////
            double remlength = Length - slg.Length;
            return new RowPlanCalcResult(slg, remlength);
        }

        /// <summary>
        /// Builds a layout from per-size shares of the half row, given narrowest first. If the
        /// shares do not total 1 after rounding to four places, the result is the empty group with
        /// RemLength 0.
        /// </summary>
        private RowPlanCalcResult CalcByPerc(IList<SeatForPerc> seatSizes)
        {
            int maxIndex = seatSizes.Count() - 1;
            IList<SeatList> newlists = new List<SeatList>();
            for (int i = 0; i <= maxIndex ; i++) { newlists.Add(new SeatList(seatSizes[i].SfpSeat, 0)); }
            SeatListGroup slg = new SeatListGroup(newlists);
            IList<SeatList> seatLists = slg.SeatLists;

            double totPerc = 0;
            foreach (SeatForPerc f in seatSizes) { totPerc += f.Perc; }
            if (Math.Round(totPerc,4) == 1)
            {
                /////////// Find Smallest Seat //////////////////////////////
                double smallSeatSize = 0;
                // This scans from the narrowest size up and keeps the first size with a non-zero
                // share. Because sizes are sorted ascending, that is the narrowest used size.
                for (int x = 0; (smallSeatSize == 0) && (x <= maxIndex); x++) 
                {
                    if (seatSizes[x].Perc > 0) { smallSeatSize = seatSizes[x].SfpSeat.Width; }
                }
                /////////// Set Calc Parameters //////////////////////////////
                double preferredLength = Length;
                // The working length is half the row, less the narrowest used size, which is
                // reserved as the middle seat on odd rows.
                if (RowParity == RowParity.Even) { preferredLength /= 2; }
                else { preferredLength = (preferredLength - smallSeatSize) / 2; }
                if (Convert.ToInt32(Math.Floor(Length / smallSeatSize)) > 0)
                {
                    //////////////Start with Seats Per Perc Proportion/////////////////
                    for (int j = 0; j <= maxIndex; j++)
                    {
                        // Each size gets the floor of its share of the half, counted in its own
                        // seats. Example: half 50, widths 4 and 5 at 0.5 each gives floor(6.25) =
                        // 6 and 5, which use 49 and leave 1.
                        int seatCount = Convert.ToInt32(Math.Floor(preferredLength / seatSizes[j].SfpSeat.Width * seatSizes[j].Perc));
                        slg.SeatLists[j].AddSeats(seatSizes[j].SfpSeat, seatCount);
                    }
                    //////////////Fill Remaining  With Higher Perc Chairs ///////
                    double dif = preferredLength - slg.Length;
                    // This runs only when the leftover exceeds the narrowest size's width, even if
                    // that size has no share.
                    if (dif > seatSizes[0].SfpSeat.Width)
                    {
                        // The lists come back ordered by their current share of the seat count,
                        // lowest first. Each list whose width fits the leftover gets one seat, and
                        // the leftover is recomputed after each.
                        IList<SeatList> difSeatLists = OrderByPercDif(seatLists);
                        for (int j = 0; j < difSeatLists.Count(); j++)
                        {
                            if (difSeatLists[j].Width <= dif)
                            {
                                difSeatLists[j].AddSeats(1);
                                dif = preferredLength - slg.Length;
                            }
                        }
                    }
                    ////////////// Fill Spaces Left Over To Preferred Seat ///////////
                    seatLists = FillSpacesByPerc(slg, maxIndex, preferredLength);
                    ////////////////Remove Unused SLGs ////////////////////
                    foreach (SeatList sl in seatLists) { sl.AddSeats(sl.Seat, sl.Count); }
                    //////////////Add Middle Seat and Spaces//////////////////
                    preferredLength = Length;
                    // For an odd row, the middle seat is the narrowest size with a share, the
                    // width set aside for it above.
                    if (RowParity == RowParity.Odd) { seatLists.First(o => o.Width == smallSeatSize).AddSeats(1); }
                    seatLists = FillSpacesByPerc(slg, maxIndex, preferredLength);
                }
                //////////////Check If Seats Are Remaining//////////////////////
                double remlength = Length - slg.Length;
                return new RowPlanCalcResult(slg, remlength);
            }
            else { return new RowPlanCalcResult(slg, 0); }
        }

        /// <summary>
        /// Spends leftover length by moving seats to the next wider size. It skips empty lists from
        /// curIndex, then calls Translate from the current list to the next wider one while that
        /// list has seats and the width step fits the leftover. After each call it recomputes the
        /// leftover and moves up once the list is empty. Example: with a leftover of 3 and widths
        /// 20 and 22, the step of 2 fits, so Translate runs.
        /// </summary>
        private IList<SeatList> FillSpacesByIndex(IList<SeatList> seatLists, int curIndex, int maxIndex, double length)
        {
            double diff = length - SeatList.GetTotals(seatLists).Length;
            while ((curIndex < maxIndex) && (seatLists[curIndex].Count == 0))
            {
                curIndex++;
            }
            while ((curIndex < maxIndex) && (seatLists[curIndex].Count > 0) 
                   && (diff >= SeatSizes[curIndex + 1].Width - SeatSizes[curIndex].Width))
            {
                SeatList.Translate(seatLists[curIndex], seatLists[curIndex + 1]);
                diff = length - SeatList.GetTotals(seatLists).Length;

                if (seatLists[curIndex].Count == 0) 
                { 
                    curIndex++; 
                }
            }
            return seatLists;
        }

        /// <summary>
        /// Scans from the widest pair down and moves one seat to the wider size whenever the width
        /// step fits the leftover and the narrower list has seats. The sweep repeats while the
        /// smallest step from a used size still fits and not every seat is already in the widest
        /// list.
        /// </summary>
        private IList<SeatList> FillSpacesByPerc(SeatListGroup slg, int maxIndex, double length)
        {
            double diff = length - slg.Length;
            IList<SeatList> seatLists = slg.SeatLists;
            do
            {
                for (int i = maxIndex; i > 0; i--)
                {
                    double? gap = (seatLists[i].Width - seatLists[i - 1].Width);
                    if ((gap <= diff) && (seatLists[i - 1].Count != 0))
                    {
                        SeatList.Translate(seatLists[i - 1], seatLists[i], 1);
                        diff = length - slg.Length;
                    }
                }
            } while ((GetSmallestChairDif(seatLists) <= diff) && (slg.TotalSeats != seatLists[maxIndex].Count));
            return seatLists;
        }

        /// <summary>
        /// Sets each list's PercOfTotal to its share of all seats, so 6 of 11 gives about 0.545,
        /// and returns the lists sorted by that share ascending.
        /// </summary>
        private IList<SeatList> OrderByPercDif(IList<SeatList> seatLists)
        {
            int total = SeatList.GetTotals(seatLists).Count;
            foreach (SeatList sl in seatLists)
            {
                sl.SetPercTotal((double)sl.Count / total);
            }
            return (seatLists.OrderBy(o => o.PercOfTotal)).ToList();
        }

        /// <summary>
        /// Returns the smallest width step from a list that has seats to the next wider list. For
        /// example, widths 18, 20, 23 with counts 3, 2, 0 give 2. The widest list is never a
        /// starting point, and the result is 0 for a single list or when no narrower list has
        /// seats.
        /// </summary>
        private double GetSmallestChairDif(IList<SeatList> sls)
        {
            if ((sls.Count) == 1) { return 0; }
            double? smallest = 0.0;
            if (sls[0].Count > 0) { smallest = sls[1].Width - sls[0].Width; }
            if (sls.Count() == 2) { return ((double)smallest); }
            for (int i = 1; i < sls.Count() - 1; i++)
            {
                if (smallest == 0)
                {
                    if (sls[i].Count > 0) { smallest = sls[i + 1].Width - sls[i].Width; }
                }
                else
                {
                    if (sls[i].Count > 0)
                    {
                        double? dif = sls[i + 1].Width - sls[i].Width;
                        if ((dif < smallest) && ((dif != null) && (smallest != null)))
                        { smallest = sls[i + 1].Width - sls[i].Width; }
                    }
                }
            }
            return ((double)smallest);
        }

        private IList<SeatForPerc> GetEqualSeatPerc()
        {
            double perc = ((double)1) / SeatSizes.Count();
            IList<SeatForPerc> sizes = new List<SeatForPerc>();
            foreach (Seat s in SeatSizes)
            {
                sizes.Add(new SeatForPerc(s, perc));
            }
            return sizes;
        }
    }
}
