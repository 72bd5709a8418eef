/*
 * Supplies the floor-direction choices shown to the user, each pairing a FloorPlaneDirection with
 * display text, and finds the one matching the user's saved default. GetDefault searches the
 * collection passed in, so it returns that collection's own item rather than a new one.
 */
using ELDALIA.PBUtils;
using ELDALIA.PerformanceSeating;
using System.Collections.ObjectModel;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class FloorDirectionData : BaseModelData
    {
        public FloorPlaneDirection Direction { get; set; }
        public string Description { get; set; }
        public FloorDirectionData() { }
        public static ObservableCollection<FloorDirectionData> Populate()
        {
            return new ObservableCollection<FloorDirectionData>
            {
                new FloorDirectionData{Direction = FloorPlaneDirection.Closest,
                                       Description = "Closest Floor"},
                new FloorDirectionData{Direction = FloorPlaneDirection.Above,
                                       Description = "Floor Above Plane"},
                new FloorDirectionData{Direction = FloorPlaneDirection.Below,
                                       Description = "Floor Below Plane"}
            };
        }
        /// <summary>
        /// First throws if no item matches the user's default direction.
        /// </summary>
        public static FloorDirectionData GetDefault(ObservableCollection<FloorDirectionData> items)
        {
            // The user setting is read on each call, so a changed default is picked up without
            // rebuilding the list.
            return items.Where(item => item.Direction.Equals(UserSettings.Instance.DefaultFloorDirection)).First();
        }
    }
}
