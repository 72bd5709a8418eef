using ELDALIA.PBUtils;
using System.Collections.ObjectModel;

namespace ELDALIA.PerformanceSeating.Seating
{
    /// <summary>
    /// A character offered as the separator between a default name and its number.
    /// </summary>
    public class SeparatorCharData : BaseModelData
    {
        public char Character { get; set; }
        public static ObservableCollection<SeparatorCharData> Populate()
        {
            return new ObservableCollection<SeparatorCharData>
            {
                new SeparatorCharData{Character = '-'},
                new SeparatorCharData{Character = '_'},
                new SeparatorCharData{Character = '.'},
                new SeparatorCharData{Character = ' '}
            };
        }
    }
}
