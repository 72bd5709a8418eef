namespace ELDALIA.PerformanceSeating.Revit.core
{
    // Commands that ToolsRibbonPanel names for buttons it builds and never adds (Offset Edge,
    // Create Sightline, Camera, and its TemplateControls samples); only the path the button data
    // reads is here.

    public class OffsetEdgeCommand
    {
        public static string GetPath() => typeof(OffsetEdgeCommand).FullName;
    }

    public class ShowSightlineCommand
    {
        public static string GetPath() => typeof(ShowSightlineCommand).FullName;
    }

    public class CreateCameraViewCommand
    {
        public static string GetPath() => typeof(CreateCameraViewCommand).FullName;
    }

    public class ToggleSeatPropertiesPagePaneCommand
    {
        public static string GetPath() => typeof(ToggleSeatPropertiesPagePaneCommand).FullName;
    }

    public class SampleRevitCommand
    {
        public static string GetPath() => typeof(SampleRevitCommand).FullName;
    }
}
