using Autodesk.Revit.UI;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// The help a ribbon button opens on F1: a help file or web address, or a topic under one.
    /// </summary>
    public class RevitContextualHelpData
    {
        public RevitContextualHelpData(string helpPath, ContextualHelpType helpType)
        {
            HelpPath = helpPath;
            HelpType = helpType;
        }

        /// <summary>
        /// A topic (a relative path such as "placing-seats/placing-focus-point/") under the base help.
        /// </summary>
        public RevitContextualHelpData(RevitContextualHelpData baseHelp, string topic)
            : this(baseHelp.HelpPath.TrimEnd('/') + "/" + topic, baseHelp.HelpType)
        {
        }

        public string HelpPath { get; }
        public ContextualHelpType HelpType { get; }

        public ContextualHelp Create()
        {
            return new ContextualHelp(HelpType, HelpPath);
        }
    }
}
