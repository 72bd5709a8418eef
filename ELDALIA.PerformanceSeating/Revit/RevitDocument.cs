using Autodesk.Revit.DB;

namespace ELDALIA.PerformanceSeating.Revit
{
    /// <summary>
    /// The document the pane and its wrapped commands work on. The add-in sets it when a document
    /// is opened or activated; it is null before that.
    /// </summary>
    public static class RevitDocument
    {
        public static Document CurrentDocument { get; set; }
    }
}
