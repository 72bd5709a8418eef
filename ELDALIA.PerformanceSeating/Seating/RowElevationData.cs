/*
 * Builds a fixed list of row elevation choices, each with an enable flag, and picks the entry that
 * matches the user's saved default.
 */
using ELDALIA.PBUtils;
using System.Collections.ObjectModel;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class RowElevationData : BaseModelData
    {
        public RowElevation Alignment { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }

        public RowElevationData() { }

        /// <summary>
        /// Returns a new collection on every call, so each caller gets its own entries; Calculated
        /// is listed but marked not enabled.
        /// </summary>
        public static ObservableCollection<RowElevationData> Populate()
        {
            return new ObservableCollection<RowElevationData>
            {
                new RowElevationData
                {
                    Alignment = RowElevation.Floor,
                    Description = "Floor",
                    IsEnabled = true
                },
                new RowElevationData
                {
                    Alignment = RowElevation.Workplane,
                    Description = "Reference Workplane",
                    IsEnabled = true
                },
                new RowElevationData
                {
                    Alignment = RowElevation.Calculated,
                    Description = "Calculated",
                    IsEnabled = false
                }
            };
        }

        /// <summary>
        /// Matches Alignment against UserSettings.Instance.DefaultRowElevation; First throws
        /// InvalidOperationException when nothing matches, for example on an empty collection.
        /// </summary>
        public static RowElevationData GetDefault(ObservableCollection<RowElevationData> items)
        {
            return items.Where(item => item.Alignment.Equals(UserSettings.Instance.DefaultRowElevation)).First();
        }
    }
}
