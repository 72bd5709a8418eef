/*
 * Helper steps for laying out seating rows. Row reference lines are grouped by plan orientation
 * and ordered by distance from the focus. Each row gets a plan area and a freshly created row
 * identifier. Seats in built rows are numbered either from a chosen scheme or after seats already
 * in the document.
 */
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public static class RowReferenceCmds 
    {
        public static IList<RowReference> GetRowReferencesByGroup(IList<RowReference> rowReferences, RowOrientation orientation)
        {
            // Each named orientation returns a new filtered list; any other value returns the same
            // list object unfiltered.
            switch (orientation)
            {
                case RowOrientation.Vertical:
                    return rowReferences.Where(x => GetLineDirection(x) == RowOrientation.Vertical).ToList();
                case RowOrientation.Horizontal:
                    return rowReferences.Where(x => GetLineDirection(x) == RowOrientation.Horizontal).ToList();
                case RowOrientation.Oblique:
                    return rowReferences.Where(x => GetLineDirection(x) == RowOrientation.Oblique).ToList();
                default:
                    return rowReferences;
            }
        }

        public static void AddLocationDataToRow(List<RowReference> rowReferences, RowCalcParameters rowCalcParameters, Autodesk.Revit.DB.Document doc)
        {
            // Reset to the starting identifier value AFTER GETTING FROM PARAMETERS
            RowIdentifier.ResetRowNumbering(rowCalcParameters.StartingRowIdentifier.Id);

            // Identifiers are created in list order after the reset, so the order of rowReferences
            // decides which row receives which identifier.
            foreach (var row in rowReferences)
            { 
                row.AddPlanArea(rowCalcParameters.PlanArea);
                var rowIdentifier = RevitRowIdentifier.CreateNewRowIdentifier(doc);
                row.AddRowIdentifier(rowIdentifier);
            }
        }

        public static List<RowReference> SortRowReferences(IList<RowReference> rowReferences)
        {
            // Sorts ascending by FocusDistance; OrderBy is stable, so rows at equal distance keep
            // their input order.
            return rowReferences.OrderBy(r => r.FocusDistance).ToList();
        }

        public static IList<RevitRow> ApplySeatNumberToRows(IList<RevitRow> rows, RowCalcParameters rowCalcParameters)
        {
            if (rows.Count == 0) return rows;

            // The document is taken from the first row's reference curve and used for every row;
            // an empty list or a missing document returns the rows unchanged.
            var doc = rows.FirstOrDefault()?.RowReference.Curve.Document;
            if (doc == null) return rows;

            foreach (var row in rows)
            {
                if (rowCalcParameters.SeatNumberScheme.SchemeType == SeatNumberSchemeType.UseExisting)
                {
                    // The document's seats are queried again for each row and matched on row
                    // identifier id, so seats already placed in that row are counted.
                    var seatFamilies = SeatFamilyElement
                        .GetSeatFamilyElementsFromDocument(doc)
                        .Where(x => x.RowReference.RowIdentifier.Id == row.RowReference.RowIdentifier.Id)
                        .ToList();

                    var max = GetMaximumSeatNumber(seatFamilies);
                    // With no matching seats the maximum is 0 and numbering starts fresh; with
                    // seats numbered up to 12, the new seats start at 13.
                    if (max == 0)
                    {
                        row.NumberSeats();
                    }
                    else
                    {
                        row.NumberSeats(max + 1);
                    }
                }
                else
                {
                    row.SetSeatNumberScheme(rowCalcParameters.SeatNumberScheme);
                    row.NumberSeats();
                }
            }

            return rows;
        }

        /// <summary>
        /// The direction of the row's reference line in plan, from one end to the other.
        /// </summary>
        private static RowOrientation GetLineDirection(RowReference rowReference)
        {
            var curve = rowReference.Curve.GeometryCurve;
            var line = curve.GetEndPoint(1) - curve.GetEndPoint(0);
            // Example: a PlanRound of 3 gives a tolerance of 0.001. X is tested first, so a line
            // from (0,0) to (0.0005,10) is Vertical, and a line of near-zero length also counts as
            // Vertical.
            var tolerance = Math.Pow(10, -SystemSettings.PlanRound);
            if (Math.Abs(line.X) < tolerance)
                return RowOrientation.Vertical;
            if (Math.Abs(line.Y) < tolerance)
                return RowOrientation.Horizontal;
            return RowOrientation.Oblique;
        }

        private static int GetMaximumSeatNumber(IList<SeatFamilyElement> seats)
        {
            return seats.Count > 0 ? seats.Max(x=>x.SeatNumber.Id) : 0;
        }
    }
}
