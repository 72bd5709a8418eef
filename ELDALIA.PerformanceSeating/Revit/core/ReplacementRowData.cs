using System.Collections.Generic;
using Autodesk.Revit.DB;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Container class that organizes all data needed for the replacement confirmation dialog.
    /// </summary>
    public class ReplacementRowData
    {
        /// <summary>
        /// The row reference to display.
        /// </summary>
        public RowReference RowReference { get; }

        /// <summary>
        /// Collection of existing seats for replacement editing dialog.
        /// </summary>
        public IList<ExistingSeatData> Seats { get; }

        /// <summary>
        /// The row length from the Revit geometry.
        /// </summary>
        public double RowLength { get; }

        /// <summary>
        /// The user-selected seat indices in Seats.
        /// </summary>
        public IList<int> SelectedIndices { get; }

        public ReplacementRowData(
            RowReference rowReference,
            IList<ExistingSeatData> seats,
            IList<int> selectedIndices)
        {
            RowReference = rowReference;
            Seats = seats;
            SelectedIndices = selectedIndices;
            // The length is read once when the object is built; later changes to the row curve do
            // not update it.
            RowLength = rowReference.Curve.GeometryCurve.Length;
        }
    }
}
