// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    /// <summary>The user pressed Enter in a ribbon text box.</summary>
    public class TextBoxEnterPressedEventArgs : EventArgs
    {
        internal TextBoxEnterPressedEventArgs()
        {
        }
    }

    /// <summary>The current member of a ribbon combo box changed.</summary>
    public class ComboBoxCurrentChangedEventArgs : EventArgs
    {
        internal ComboBoxCurrentChangedEventArgs(ComboBoxMember newValue)
        {
            NewValue = newValue;
        }

        public ComboBoxMember NewValue { get; }
    }

    /// <summary>A view became the active view of its document.</summary>
    public class ViewActivatedEventArgs : DB.Events.RevitAPIEventArgs
    {
        internal ViewActivatedEventArgs(Document document) : base(document)
        {
        }
    }
}
