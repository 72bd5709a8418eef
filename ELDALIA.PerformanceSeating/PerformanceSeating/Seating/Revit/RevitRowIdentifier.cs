/*
 * Turns seat row data from a Revit document into collections of RowIdentifier objects. The public
 * entry points create a new identifier, collect the identifiers used by seats in one plan area, or
 * fetch a plan area by id. The private helpers share one reduction: take each source's row
 * identifier, drop nulls, keep one identifier per Id, and return null instead of an empty
 * collection, so callers must check for null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace PerformanceSeating.Seating.Revit
{
    /// <summary>
    /// A seat layout row identifier.
    /// </summary>
    public class RevitRowIdentifier : RowIdentifier
    {
        private RevitRowIdentifier()
        {
        }

        private RevitRowIdentifier(int id, string description) : base(id, description)
        {
            
        }

        /// <summary>
        /// Creates a new row identifier.
        /// </summary>
        public static RowIdentifier CreateNewRowIdentifier(Document doc)
        {
            // The Id comes from the parameterless base construction, and the default scheme turns
            // that Id into display text.
            RowIdentifier newId = new RevitRowIdentifier();
            RowIdentifierScheme rowScheme = RowIdentifierScheme.GetDefaultRowIdentifierScheme();
            newId.Description = rowScheme.GetRowValue(newId.Id);
            return newId;
        }

        /// <summary>
        /// Populates a list of row identifiers by plan area.
        /// </summary>
        public static ObservableCollection<RowIdentifier> PopulateByPlanArea(Document doc, PlanArea planArea)
        {
            RowReference.GetRowReferencesByPlanArea(doc, planArea);
            // The result holds only identifiers of rows that seats in this plan area actually
            // reference, not every row the document defines.
            IList<SeatFamilyElement> seatFamilyElements = SeatFamilyElement.GetSeatFamilyElementsFromDocument(doc, planArea);
            return GetRowIdentifiersFromSeatFamilyElements(seatFamilyElements);
        }

        /// <summary>
        /// Gets Plan Area from id.
        /// </summary>
        public static PlanArea GetPlanAreaFromPlanAreaId(Document doc, int id)
        {
            return PlanAreaDictionarySchema.GetPlanAreaFromDocument(doc, id);
        }

        private static ObservableCollection<RowIdentifier>? GetRowIdentifiersFromRowReferences(IList<RowReference> rowReferences)
        {
            // Grouping by Id keeps the first identifier met for each Id, in input order. For
            // example, rows A (Id 1), B (Id 2) and C (Id 1) give A and B.
            var newSet = rowReferences
                            .Select(o => o.RowIdentifier)
                            .Where(k => k != null)
                            .GroupBy(p => p.Id)
                            .Select(r => r.First())
                            .ToList();
            // An empty result gives null instead of an empty collection.
            if (newSet.Count == 0)
            {
                return null;
            }

            return new ObservableCollection<RowIdentifier>(newSet!);
        }
        
        private static ObservableCollection<RowIdentifier>? GetRowIdentifiersFromSeatFamilyElements(IList<SeatFamilyElement> seatFamilyElements)
        {
            // A null list gives null, the same as a list that yields no identifiers.
            if (seatFamilyElements == null)
            {
                return null;
            }
            var newSet = seatFamilyElements
                .Select(o => o.RowReference.RowIdentifier)
                .Where(k => k != null)
                .GroupBy(p => p.Id)
                .Select(r => r.First())
                .ToList();
            if (newSet.Count == 0)
            {
                return null;
            }

            return new ObservableCollection<RowIdentifier>(newSet!);
        }

        
        private static ObservableCollection<RowIdentifier>? GetRowIdentifiersFromDocument(Document doc)
        {
            // The same reduction, applied to every row reference in the document rather than to
            // one plan area.
            var newSet = RowReference.GetRowReferences(doc)
                .Select(o => o.RowIdentifier)
                .Where(k => k != null)
                .GroupBy(p => p.Id)
                .Select(r => r.First())
                .ToList();
            if (newSet.Count == 0)
            {
                return null;
            }

            return new ObservableCollection<RowIdentifier>(newSet!);
        }
    }
}
