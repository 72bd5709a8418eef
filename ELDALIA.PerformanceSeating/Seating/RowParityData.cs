/*
 * Wraps one RowParity value in a BaseModelData item.
 */
using ELDALIA.PBUtils;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class RowParityData : BaseModelData
    {
        public RowParity Parity { get; set; }
    }
}
