/*
 * Exposes the user's default seating choices as read-only properties on one shared instance, and
 * lets callers change them through static setters. Each property reads straight from
 * JsonSettingsManager.Settings.UserDefaults on every access, so a value written by a setter shows
 * up at once with no caching here. Each setter writes one field of that shared settings object and
 * then calls JsonSettingsManager.Save, so every change is saved on its own. ResetToDefaults drives
 * the same setters with fixed values.
 */
using ELDALIA.PerformanceSeating.Seating.Settings.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ELDALIA.PerformanceSeating.Seating
{
    /// <summary>
    /// Singleton class for managing user-specific settings and defaults for the seating application.
    /// </summary>
    public class UserSettings
    {
        /// <summary>
        /// Created on the first read of Instance. It holds no state of its own, since every
        /// property delegates to the JSON settings.
        /// </summary>
        private static UserSettings _instance;
        public static UserSettings Instance
        {
            get
            {
                // The instance is made on first use; the static setters below work without it ever
                // being created.
                if (_instance == null)
                {
                    _instance = new UserSettings();
                }
                return _instance;
            }
        }

        // Default settings properties
        public PlanCalc DefaultPlanCalc => JsonSettingsManager.Settings.UserDefaults.DefaultPlanCalc;
        public SortOrder DefaultSortOrder => JsonSettingsManager.Settings.UserDefaults.DefaultSortOrder;
        public RowParity DefaultRowParity => JsonSettingsManager.Settings.UserDefaults.DefaultRowParity;
        public RowElevation DefaultRowElevation => JsonSettingsManager.Settings.UserDefaults.DefaultRowElevation;
        public FloorPlaneDirection DefaultFloorDirection => JsonSettingsManager.Settings.UserDefaults.DefaultFloorDirection;
        public double DefaultChairGap => JsonSettingsManager.Settings.UserDefaults.DefaultChairGap;
        /// <summary>
        /// The property name differs from the stored field: it returns the stored
        /// DefaultStandardSide, which SetDefaultStandardSide writes.
        /// </summary>
        public StandardSide VisibleStandardSide => JsonSettingsManager.Settings.UserDefaults.DefaultStandardSide;
        public double MaxFloorDistance => JsonSettingsManager.Settings.UserDefaults.DefaultMaxFloorDistance;
        public ElevationCategory ElevationCategories => JsonSettingsManager.Settings.UserDefaults.DefaultElevationCategories;
        public double MaxSeatMovement => JsonSettingsManager.Settings.UserDefaults.DefaultMaxSeatMovement;
        public bool AutoUpdateLocation => JsonSettingsManager.Settings.UserDefaults.AutoUpdateLocation;

        // Constructor
        private UserSettings()
        {
        }

        /// <summary>
        /// Runs twelve setters in turn, and since each one saves, this makes twelve Save calls
        /// rather than one. Each value is stored and saved before the next one is set.
        /// </summary>
        public static void ResetToDefaults()
        {
            SetDefaultPlanCalc(PlanCalc.EvenDistribution);
            SetDefaultRowAlignment(RowAlignment.Center);
            SetDefaultRowElevation(RowElevation.Floor);
            SetDefaultFloorPlaneDirection(FloorPlaneDirection.Closest);
            SetDefaultRowParity(RowParity.BestFit);
            SetDefaultSortOrder(SortOrder.LargeCenter);
            // The seat gap setter stores into DefaultChairGap, which the DefaultChairGap property
            // returns. The 0.25 here, like the other numbers, is passed through as given, with no
            // range check in this class.
            SetDefaultSeatGap(0.25);
            SetDefaultStandardSide(StandardSide.Left);
            SetDefaultMaxFloorDistance(8);
            SetDefaultElevationCategories(ElevationCategory.Floors);
            SetDefaultMaxSeatMovement(0.5);
            SetAutoUpdateLocation(true);
        }

        // Individual setters with auto-save
        public static void SetDefaultPlanCalc(PlanCalc planCalc)
        {
            // Every setter follows this order: change the in-memory settings first, then save, so
            // what is saved matches what the properties return afterwards.
            JsonSettingsManager.Settings.UserDefaults.DefaultPlanCalc = planCalc;
            JsonSettingsManager.Save();
        }

        public static void SetDefaultRowAlignment(RowAlignment rowAlignment)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultRowAlignment = rowAlignment;
            JsonSettingsManager.Save();
        }

        public static void SetDefaultRowElevation(RowElevation rowElevation)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultRowElevation = rowElevation;
            JsonSettingsManager.Save();
        }

        public static void SetDefaultFloorPlaneDirection(FloorPlaneDirection floorPlaneDirection)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultFloorDirection = floorPlaneDirection;
            JsonSettingsManager.Save();
        }

        public static void SetDefaultRowParity(RowParity rowParity)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultRowParity = rowParity;
            JsonSettingsManager.Save();
        }

        public static void SetDefaultSortOrder(SortOrder sortOrder)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultSortOrder = sortOrder;
            JsonSettingsManager.Save();
        }

        /// <summary>
        /// Accepts any double, including zero or negative values, and stores it unchanged.
        /// </summary>
        public static void SetDefaultSeatGap(double value)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultChairGap = value;
            JsonSettingsManager.Save();
        }

        public static void SetDefaultStandardSide(StandardSide standardSide)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultStandardSide = standardSide;
            JsonSettingsManager.Save();
        }

        /// <summary>
        /// As with the other numeric setters, no bounds are applied before saving.
        /// </summary>
        public static void SetDefaultMaxFloorDistance(double value)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultMaxFloorDistance = value;
            JsonSettingsManager.Save();
        }

        public static void SetDefaultElevationCategories(ElevationCategory categories)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultElevationCategories = categories;
            JsonSettingsManager.Save();
        }

        public static void SetDefaultMaxSeatMovement(double value)
        {
            JsonSettingsManager.Settings.UserDefaults.DefaultMaxSeatMovement = value;
            JsonSettingsManager.Save();
        }

        /// <summary>
        /// This is the last setter ResetToDefaults calls, and it restores the value true.
        /// </summary>
        public static void SetAutoUpdateLocation(bool value)
        {
            JsonSettingsManager.Settings.UserDefaults.AutoUpdateLocation = value;
            JsonSettingsManager.Save();
        }
    }
}
