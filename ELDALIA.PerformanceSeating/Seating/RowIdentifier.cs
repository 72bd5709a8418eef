/*
 * Holds a row's numeric Id and display text. Rows built through the protected constructor are
 * numbered from 1 by a static counter, which can be reset or set to a chosen next value.
 * PopulateRowIdentifiers instead builds ids 1 to a scheme's MaximumRowsAvailable, labelled by that
 * scheme, and leaves the counter alone. Id 0 marks the invalid and temporary placeholders.
 */
using System.Collections.ObjectModel;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class RowIdentifier
    {
        protected const int StartId = 1;
        protected static int IncrementId = StartId;
        public int Id { get; private set; }
        public string Description { set; get; }

        protected RowIdentifier()
        {
            // Id is assigned before the increment, so the first generated Id is 1 and the counter
            // holds the next id to issue.
            Id = IncrementId;
            IncrementId++;
        }

        public RowIdentifier(int id, string description) 
        {
            Id = id;
            Description = description;
        }

        public static void ResetRowNumbering()
        {
            IncrementId = StartId;
        }

        /// <summary>
        /// Sets the next id the protected constructor will issue.
        /// </summary>
        public static void ResetRowNumbering(int rowId)
        {
            IncrementId = rowId;
        }

        public static RowIdentifier CreateInvalidRowIdentifier()
        {
            return new RowIdentifier(0, "[Project Not Initialized]");
        }

        public static RowIdentifier CreateTemporaryRowIdentifier()
        {
            return new RowIdentifier(0, "[Create New Row Number]");
        }

        public bool IsValidRowIdentifier()
        {
            return Id > 0;
        }

        public static ObservableCollection<RowIdentifier> PopulateRowIdentifiers()
        {
            ObservableCollection<RowIdentifier> rowNumbers = new ObservableCollection<RowIdentifier>();
            RowIdentifierScheme scheme = RowIdentifierScheme.GetDefaultRowIdentifierScheme();
            for (int i=StartId; i <= scheme.MaximumRowsAvailable; i++)
            {
                rowNumbers.Add(new RowIdentifier(i, scheme.GetRowValue(i) ));
            }
            return rowNumbers;
        }

        public static ObservableCollection<RowIdentifier> PopulateRowIdentifiers(RowIdentifierScheme scheme)
        {
            ObservableCollection<RowIdentifier> rowNumbers = new ObservableCollection<RowIdentifier>();
            for (int i = StartId; i <= scheme.MaximumRowsAvailable; i++)
            {
                rowNumbers.Add(new RowIdentifier(i, scheme.GetRowValue(i)));
            }
            return rowNumbers;
        }
        protected static string CreateRowIdentifierDescription(string name, char separator)
        {
            // The counter already points past the last generated id, so the suffix equals the
            // number of ids generated so far. For example, a counter of 4 gives "Row-3".
            return name + separator + (IncrementId - StartId).ToString();
        }
    }
}
