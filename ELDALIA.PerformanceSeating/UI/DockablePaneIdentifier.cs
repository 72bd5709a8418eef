using System;

namespace ELDALIA.PerformanceSeating.UI;

/// <summary>
/// The id under which the main pane is registered; code that finds the pane uses the same one.
/// </summary>
public static class DockablePaneIdentifier
{
    private static readonly Guid MainPaneGuid = new Guid("{5B0B7C3E-2F4A-4D61-9C8E-7A1D3E6F2B90}");

    public static Guid GetMainPaneIdentifier()
    {
        return MainPaneGuid;
    }
}
