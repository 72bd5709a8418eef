/*
 * Gathers the settings for row and seat calculations from the UI view models into two holders.
 * RowCalcParameters.GetUiParameters copies the seat properties and location selections and returns
 * itself for chaining; resolving the plan area may create a new one and make it the view model's
 * selection. FromUserDefaultsForElevation instead fills only the elevation fields from saved user
 * settings. SeatCalcParameters.GetUiParameters builds one RevitSeat per selected type of the
 * selected family, all sharing one added gap length.
 */
using System;
using Autodesk.Revit.DB;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Revit;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using System.Collections.Generic;
using RevitSeat = PerformanceSeating.Seating.Revit.RevitSeat;
using ELDALIA.PBRevitUtils.Exceptions;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class RowCalcParameters
    {
        public PlanCalc PlanCalculation { get; private set; }
        public SortOrder SortOrder { get; private set; }
        /// <summary>
        /// Parity alone has a public setter, so callers can change it after GetUiParameters.
        /// </summary>
        public RowParity Parity { get; set; }
        public bool StaggerRows { get; private set; }
        public RowElevation RowElevation { get; private set; }
        public FloorPlaneDirection FloorDirection { get; private set; }
        public ElevationCategory ElevationCategories { get; private set; }
        public string FocusPointName { get; private set; }
        public PlanArea PlanArea { get; private set; }
        public RowIdentifier StartingRowIdentifier { get; private set; }
        public SeatNumberScheme SeatNumberScheme { get; private set; }

        public RowCalcParameters()
        {
        }
        public RowCalcParameters GetUiParameters()
        {
            PlanCalculation = SeatPropertiesPageViewModel.CurrentViewModel.SelectedPlanCalc.Calculation;
            SortOrder = SeatPropertiesPageViewModel.CurrentViewModel.SelectedSortOrder.Order;
            Parity = SeatPropertiesPageViewModel.CurrentViewModel.SelectedRowParity.Parity;
            StaggerRows = SeatPropertiesPageViewModel.CurrentViewModel.StaggerRows;
            RowElevation = SeatPropertiesPageViewModel.CurrentViewModel.SelectedRowElevation.Alignment;
            FloorDirection = SeatPropertiesPageViewModel.CurrentViewModel.SelectedFloorDirection.Direction;
            ElevationCategories = UserSettings.Instance.ElevationCategories;

            // Without a selected focus point, FocusPointName keeps its earlier value, which is
            // null on a fresh instance.
            if (SeatPropertiesPageViewModel.CurrentViewModel.SelectedFocusPoint != null)
            {
                FocusPointName = SeatPropertiesPageViewModel.CurrentViewModel.SelectedFocusPoint.Name;
            }

            // Runs before the starting row and numbering scheme are read, and may replace the view
            // model's selected plan area.
            PlanArea = GetPlanArea();
            StartingRowIdentifier = SeatLocationPageViewModel.CurrentViewModel.SelectedRowIdentifier;
            SeatNumberScheme = SeatLocationPageViewModel.CurrentViewModel.SelectedSeatNumberScheme;
            return this;
        }

        public void SetSortOrder(SortOrder sortOrder)
        {
            SortOrder = sortOrder;
        }

        /// <summary>
        /// Only the three elevation fields are set; every other property keeps its default, such as
        /// a null PlanArea and the default SortOrder.
        /// </summary>
        public static RowCalcParameters FromUserDefaultsForElevation()
        {
            return new RowCalcParameters
            {
                RowElevation = UserSettings.Instance.DefaultRowElevation,
                FloorDirection = UserSettings.Instance.DefaultFloorDirection,
                ElevationCategories = UserSettings.Instance.ElevationCategories
            };
        }

        private PlanArea GetPlanArea()
        {
            var selectedPlanArea = SeatLocationPageViewModel.CurrentViewModel.SelectedPlanArea;

            // Any selection that fails IsValidPlanArea is replaced by a new plan area made for the
            // selected venue in the current document.
            if (selectedPlanArea.IsValidPlanArea())
            {
                return selectedPlanArea;
            }

            // Create new PlanArea
            var newPlanArea = ELDALIA.PerformanceSeating.Seating.Revit.RevitPlanArea.CreateNewPlanArea(
                SeatLocationPageViewModel.CurrentViewModel.SelectedVenue,
                RevitDocument.CurrentDocument
            );
            // Storing it back as the selection means later reads of SelectedPlanArea see this new
            // plan area.
            SeatLocationPageViewModel.CurrentViewModel.SelectedPlanArea = newPlanArea;
            return newPlanArea;
        }
    }

    public class SeatCalcParameters
    {
        public string SeatFamilyName { get; private set; }

        public IList<Seat> SeatSizes { get; private set; }

        public SeatCalcParameters()
        {
        }
        public SeatCalcParameters GetUiParameters(Document? doc)
        {
            try
            {
                SeatFamilyName = SeatPropertiesPageViewModel.CurrentViewModel.SelectedSeatFamily.FamilyName;
                IList<string> typeNames = new List<string>();
                
                // A null selection list is an error, but an empty one passes and yields an empty
                // SeatSizes.
                if (SeatTypePropertiesPageViewModel.CurrentViewModel.SelectedSeatTypes == null)
                    throw new AddInRuntimeException("SeatCalcParameters.GetUiParameters: No Valid Seat Types");
                // Extract TypeName from each SeatFamilyTypeData
                foreach (var seatType in SeatTypePropertiesPageViewModel.CurrentViewModel.SelectedSeatTypes)
                {
                    typeNames.Add(seatType.TypeName);
                }

                var gapLength = SeatPropertiesPageViewModel.CurrentViewModel.AddGapLength;
                IList<Seat> seatSizes = new List<Seat>();
                foreach (var typeName in typeNames)
                {
                    // Every seat size gets the same AddGapLength read above and the possibly null
                    // document as passed in.
                    seatSizes.Add(new RevitSeat(SeatFamilyName, typeName, doc, gapLength));
                }

                SeatSizes = seatSizes;

                return this;
            }
            catch (Exception e)
            {
                // Any failure is logged and rethrown, keeping properties already set on this
                // instance, such as SeatFamilyName.
                PBLogger.LogCommands.LogError(e);
                Console.WriteLine(e);
                throw;
            }

        }
    }
}
