namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Holds the handler of the external event through which the pane's commands reach Revit:
    /// Command.Raise("class,method") runs that command in Revit's API context.
    /// </summary>
    public static class ProjectEventWrapper
    {
        /// <summary>
        /// Null until SetEventHandler runs (when the main pane is registered).
        /// </summary>
        public static RevitWpfEventHandler Command { get; private set; }

        public static void SetEventHandler(RevitWpfEventHandler handler)
        {
            Command = handler;
        }
    }
}
