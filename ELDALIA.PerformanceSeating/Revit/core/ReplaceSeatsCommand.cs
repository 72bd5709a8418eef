using Autodesk.Revit.UI;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Replaces the selected seats with another seat type within a single transaction, made the
    /// way the row update is.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class ReplaceSeatsCommand : UpdateRowCommand
    {
        public new static string GetPath()
        {
            return typeof(ReplaceSeatsCommand).FullName;
        }

        protected override string Name => "Replace Seats";

        protected override bool? Run(UIDocument uiDoc)
        {
            return new SeatReplacementManager(uiDoc).Execute();
        }
    }
}
