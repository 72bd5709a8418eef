using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Wrapper class for template seat placement UI that holds a FamilySymbol and selection state.
    /// </summary>
    public class SeatFamilyTypeData
    {
        private bool _isSelected;

        /// <summary>
        /// Gets or sets the FamilySymbol associated with this seat type.
        /// </summary>
        public FamilySymbol Family { get; set; }

        /// <summary>
        /// Gets the family name from the FamilySymbol.
        /// </summary>
        public string FamilyName => Family != null && Family.IsValidObject ? Family.FamilyName : null;

        /// <summary>
        /// Gets the type name, handling cases where Family might be null.
        /// </summary>
        public string TypeName
        {
            get
            {
                // Returns null for a deleted or invalid symbol, so the seat type summary must
                // accept null names.
                if (Family != null && Family.IsValidObject)
                {
                    return Family.Name;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets whether this seat type is selected for template placement.
        /// Triggers updates to the main UI when changed.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The setter updates the summary string, and the two-argument constructor calls it
                // too.
                _isSelected = value;
                SeatPropertiesPageViewModel.UpdateSeatTypeString();
            }
        }

        /// <summary>
        /// Initializes a new instance of the SeatFamilyTypeData class.
        /// </summary>
        /// <param name="fs">The FamilySymbol to wrap.</param>
        public SeatFamilyTypeData(FamilySymbol fs)
        {
            Family = fs;
        }

        /// <summary>
        /// Initializes a new instance of the SeatFamilyTypeData class with selection state.
        /// </summary>
        /// <param name="fs">The FamilySymbol to wrap.</param>
        /// <param name="isSelected">Initial selection state.</param>
        public SeatFamilyTypeData(FamilySymbol fs, bool isSelected)
        {
            Family = fs;
            IsSelected = isSelected;
        }

        /// <summary>
        /// Static method to get seat types for UI binding.
        /// </summary>
        public static ObservableCollection<SeatFamilyTypeData> GetSeatTypes(SeatFamily sf)
        {
            // Returns null, not an empty collection, for a missing, disabled or invalid family;
            // bindings must handle null.
            if (sf == null || !sf.IsEnabled || !sf.Family.IsValidObject)
                return null;

            var doc = sf.Family.Document;
            if (doc == null || sf is null)
                return null;

            ObservableCollection<SeatFamilyTypeData> output = new ObservableCollection<SeatFamilyTypeData>();
            // Types are listed by SeatGroupCount, with single seats before ganged ones.
            foreach (var sft in SeatFamilyType.GetSeatFamilyTypes(sf).OrderBy(x => x.SeatGroupCount).ToList())
            {
                output.Add(new SeatFamilyTypeData(sft.Family, sft.IsSelected));
            }
            return output;
        }
    }

    /// <summary>
    /// Result data structure for a single row seat replacement operation.
    /// </summary>
    public class SeatReplacementResult
    {
        public bool Success { get; set; }
        public string RowDescription { get; set; }
        public int SeatsReplaced { get; set; }
        public int AdditionalSeatsConsumed { get; set; }
        public int TotalSeatsInRow { get; set; }
        public string ErrorMessage { get; set; }
        public RowReference? RowReference { get; set; }
        public bool Skipped { get; set; }
        public IList<ReplacementSeatInfo>? FinalSeatList { get; set; }

        public static SeatReplacementResult Succeeded(
            RowReference? rowRef,
            string rowDesc,
            int replaced,
            int consumed,
            int total,
            IList<ReplacementSeatInfo> finalSeats)
        {
            return new SeatReplacementResult
            {
                Success = true,
                RowReference = rowRef,
                RowDescription = rowDesc,
                SeatsReplaced = replaced,
                AdditionalSeatsConsumed = consumed,
                TotalSeatsInRow = total,
                FinalSeatList = finalSeats
            };
        }

        public static SeatReplacementResult Failed(
            RowReference? rowRef,
            string rowDesc,
            string error)
        {
            return new SeatReplacementResult
            {
                Success = false,
                RowReference = rowRef,
                RowDescription = rowDesc,
                ErrorMessage = error
            };
        }

        /// <summary>
        /// A skipped row has Success false, so callers must check Skipped to tell it apart from a
        /// failure.
        /// </summary>
        public static SeatReplacementResult SkippedResult(
            RowReference? rowRef,
            string rowDesc,
            string reason)
        {
            return new SeatReplacementResult
            {
                Success = false,
                Skipped = true,
                RowReference = rowRef,
                RowDescription = rowDesc,
                ErrorMessage = reason
            };
        }
    }

    /// <summary>
    /// Represents a seat that will be placed or remains after replacement processing.
    /// </summary>
    public class ReplacementSeatInfo
    {
        public string FamilyName { get; set; }
        public string TypeName { get; set; }
        public double Width { get; set; }
        public double AddedWidth { get; set; }
        public double TotalWidth => Width + AddedWidth;
        public int SeatGroupCount { get; set; }
        public bool IsUserLocked { get; set; }
        public bool IsReplacement { get; set; }
    }

    public class RevitWpfEventHandler : RevitEventWrapper<string>
    {
        //entry point for when a wpf button is clicked for a revit command
        public override void Execute(UIApplication uiApp, string args)
        {
            // The argument string names the class and the method; the class needs a public
            // parameterless constructor and the method takes no arguments.
            var wpfCmdArguments = new WpfEventCommandArgs(args);
            Type type = wpfCmdArguments.EventClass;
            MethodInfo method = wpfCmdArguments.Method;
            var instance = Activator.CreateInstance(type);
            // Exceptions from the called method come out wrapped in TargetInvocationException.
            method.Invoke(instance, null);
        }
    }
}
