/*
 * Supplies the four plan-calculation choices shown to the user, each pairing a PlanCalc value with
 * display text, and finds the one matching the user's saved default. Populate returns a new
 * collection on every call, and GetDefault returns an item from the collection it is given.
 */
using ELDALIA.PBUtils;
using ELDALIA.PerformanceSeating;
using System.Collections.ObjectModel;
using System.Linq;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class PlanCalcData : BaseModelData
    {
        public PlanCalc Calculation { get; set; }
        public string Description { get; set; }
        public PlanCalcData() { }
        public static ObservableCollection<PlanCalcData> Populate()
        {
            return new ObservableCollection<PlanCalcData>
            {
                new PlanCalcData{Calculation = PlanCalc.EvenDistribution,
                                    Description = "Even Distribution"},
                new PlanCalcData{Calculation = PlanCalc.MaximumSeats,
                                    Description = "Maximum Seats"},
                new PlanCalcData{Calculation = PlanCalc.MaximumSeatSize,
                                    Description = "Maximum Seat Size"},
                new PlanCalcData{Calculation = PlanCalc.MinRemainingLength,
                                    Description = "Minimum Remaining Length"}
            };
        }
        /// <summary>
        /// First throws if no item matches the user's default calculation.
        /// </summary>
        public static PlanCalcData GetDefault(ObservableCollection<PlanCalcData> items)
        {
            // The setting is read on every call, and Equals compares enum values, so the item
            // found depends on the current default rather than on its position in the list.
            return items.Where(item => item.Calculation.Equals(UserSettings.Instance.DefaultPlanCalc)).First();
        }
    }
}
