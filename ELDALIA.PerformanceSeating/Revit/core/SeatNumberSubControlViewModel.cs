using ELDALIA.PerformanceSeating.Seating;

namespace ELDALIA.PerformanceSeating.Revit.core;

/// <summary>
///     The project's seat-number scheme, which the label preview numbers its sample seats by.
/// </summary>
public class SeatNumberSubControlViewModel
{
    private static SeatNumberSubControlViewModel _instance;

    private SeatNumberSubControlViewModel()
    {
        Initialized = true;
    }

    /// <summary>
    ///     Created on first access.
    /// </summary>
    public static SeatNumberSubControlViewModel Instance => _instance ??= new SeatNumberSubControlViewModel();

    /// <summary>
    ///     True once Instance has been created.
    /// </summary>
    public static bool Initialized { get; private set; }

    /// <summary>
    ///     Read from the project settings on every access.
    /// </summary>
    public SeatNumberScheme SelectedSeatNumberScheme => ProjectSettings.Instance.CurrentSeatNumberScheme;
}
