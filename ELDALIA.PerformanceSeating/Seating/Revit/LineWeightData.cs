using ELDALIA.PBUtils;
using System.Collections.ObjectModel;

namespace ELDALIA.PerformanceSeating.Seating.Revit;

/// <summary>
/// A line weight offered for the reference line styles: Revit's pen numbers 1 to 16.
/// </summary>
public class LineWeightData : BaseModelData
{
    public int LineWeight { get; set; }

    public static ObservableCollection<LineWeightData> Populate()
    {
        return new ObservableCollection<LineWeightData>(
            Enumerable.Range(1, 16).Select(weight => new LineWeightData { LineWeight = weight }));
    }
}
