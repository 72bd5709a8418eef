/*
 * Wraps one SortOrder value in a BaseModelData item.
 */
using ELDALIA.PBUtils;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class SortOrderData : BaseModelData
    {
        public SortOrder Order { get; set; }
    }
}
