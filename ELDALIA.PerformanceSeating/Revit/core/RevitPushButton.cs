using Autodesk.Revit.UI;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Adds a push button to the panel its data names.
    /// </summary>
    public static class RevitPushButton
    {
        public static PushButton Create(RevitPushButtonData data)
        {
            return data.Panel.AddItem(data.Create()) as PushButton;
        }
    }

    /// <summary>
    /// Adds a split button to the panel its parent data names: the parent gives its label and help,
    /// the members are the push buttons it drops down, in list order.
    /// </summary>
    public static class RevitSplitButton
    {
        public static SplitButton Create(RevitPushButtonData parent, IList<RevitPushButtonData> members)
        {
            var data = new SplitButtonData(parent.Name, parent.Label);
            if (parent.ContextualHelpData != null)
            {
                data.SetContextualHelp(parent.ContextualHelpData.Create());
            }

            var splitButton = parent.Panel.AddItem(data) as SplitButton;
            foreach (RevitPushButtonData member in members)
            {
                splitButton.AddPushButton(member.Create());
            }

            return splitButton;
        }
    }
}
