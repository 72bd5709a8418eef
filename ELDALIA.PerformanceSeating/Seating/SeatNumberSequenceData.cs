/*
 * Builds the choices for manual seat numbering. Populate returns a new collection on each call, so
 * a caller can change its copy without affecting any other caller's list.
 */
using ELDALIA.PBUtils;
using System.Collections.ObjectModel;

namespace ELDALIA.PerformanceSeating.Seating
{
    /// <summary>
    /// A sequence offered for manual seat numbering.
    /// </summary>
    public class SeatNumberSequenceData : BaseModelData
    {
        public SeatNumberSequence Sequence { get; set; }
        public static ObservableCollection<SeatNumberSequenceData> Populate()
        {
            // Items keep this order: Sequential, then Odd, then Even.
            return new ObservableCollection<SeatNumberSequenceData>
            {
                new SeatNumberSequenceData{Sequence = SeatNumberSequence.Sequential},
                new SeatNumberSequenceData{Sequence = SeatNumberSequence.Odd},
                new SeatNumberSequenceData{Sequence = SeatNumberSequence.Even}
            };
        }
    }
}
