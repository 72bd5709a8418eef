using Autodesk.Revit.DB;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using System;
using ELDALIA.PBUtils;
using System.Linq;
using Families = ELDALIA.PBRevitUtils.Families;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Represents a single existing seat data for the replacement UI.
    /// </summary>
    public class ExistingSeatData
    {
        /// <summary>
        /// The underlying Revit FamilyInstance element.
        /// </summary>
        public FamilyInstance FamilyInstance { get; }

        /// <summary>
        /// The family name of the existing seat.
        /// </summary>
        public string FamilyName { get; set; }

        /// <summary>
        /// The type name of the existing seat.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// The base width of the seat from the family type parameter.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Additional width from the AddGap instance parameter.
        /// </summary>
        public double AddedWidth { get; }

        /// <summary>
        /// The total width (Width + AddedWidth).
        /// </summary>
        public double TotalWidth => Width + AddedWidth;

        /// <summary>
        /// The seat number ID.
        /// </summary>
        public int SeatNumberId { get; }

        /// <summary>
        /// The seat number description.
        /// </summary>
        public string SeatNumberDescription { get; }

        /// <summary>
        /// The number of seats this one represents (GangSeatCount).
        /// </summary>
        public int SeatGroupCount { get; }

        /// <summary>
        /// The parameter position along the curve.
        /// </summary>
        public double PositionAlongCurve { get; set; }

        /// <summary>
        /// Whether this seat is locked by user.
        /// </summary>
        public bool IsUserLocked { get; }

        /// <summary>
        /// Whether this seat is currently selected for replacement.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Whether this seat is locked.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Whether this seat has been consumed during replacement calculation.
        /// </summary>
        public bool IsConsumed { get; set; }

        /// <summary>
        /// Reference to the parent row.
        /// </summary>
        public string RowReferenceUniqueId { get; }

        /// <summary>
        /// The SeatFamilyElement instance for this seat.
        /// </summary>
        public SeatFamilyElement SeatFamilyElement { get; }

        /// <summary>
        /// Creates an ExistingSeatData from a SeatFamilyElement.
        /// </summary>
        /// <param name="seatFamilyElement">The SeatFamilyElement instance.</param>
        public ExistingSeatData(SeatFamilyElement seatFamilyElement)
        {
            SeatFamilyElement = seatFamilyElement;
            FamilyInstance = seatFamilyElement.FamilyInstance;
            RowReferenceUniqueId = seatFamilyElement.RowReference.UniqueId;

            // Get width from family type parameter (Overall_Seat_Width)
            var familySymbol = FamilyInstance.Symbol;
            FamilyName = familySymbol.FamilyName;
            TypeName = familySymbol.Name;

            // A missing type parameter gives 0 width rather than an error, so TotalWidth may be
            // only the gap.
            var widthParam = Families.FamilyCommands.GetTypeParameter(familySymbol, RevitSystemSettings.SeatWidthGuid);
            Width = widthParam?.AsDouble() ?? 0;

            // Get additional width from instance parameter (AddGap)
            var addGapParam = Families.FamilyCommands.GetInstanceParameter(FamilyInstance, RevitSystemSettings.AddGapGuid);
            AddedWidth = addGapParam?.AsDouble() ?? 0;

            // Get number to represent from family type parameter (GangSeatCount). If it's not found, it's 0.
            var gangSeatCountParam = Families.FamilyCommands.GetTypeParameter(familySymbol, RevitSystemSettings.GangSeatCountGuid);
            // A missing GangSeatCount gives 0, not 1, so callers counting seats must treat 0 as
            // its own case.
            SeatGroupCount = gangSeatCountParam?.AsInteger() ?? 0;

            // Detect user lock (SL_SeatLock instance parameter)
            var userLockParam = Families.FamilyCommands.GetInstanceParameter(FamilyInstance, RevitSystemSettings.SeatLockGuid);
            // The lock is read as an integer flag; any nonzero value counts as locked.
            IsUserLocked = userLockParam != null && Convert.ToBoolean(userLockParam.AsInteger());

            // Get seat number
            if (seatFamilyElement.SeatNumber != null)
            {
                SeatNumberId = seatFamilyElement.SeatNumber.Id;
                SeatNumberDescription = seatFamilyElement.SeatNumber.Description;
            }
        }
    }
}
