namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// The sample page whose text lists the checked CheckBoxData items. No pane shows it, so no
    /// page text is there to change.
    /// </summary>
    public static class Page1BViewModel
    {
        public static void UpdateTextBoxString()
        {
        }
    }
}
