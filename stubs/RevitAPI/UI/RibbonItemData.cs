// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    /// <summary>Where a ribbon item's help is: a web address or a help file.</summary>
    public enum ContextualHelpType
    {
        Url,
        ChmFile
    }

    /// <summary>The help a ribbon item opens on F1; the stand-in has no F1, so it keeps none of it.</summary>
    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
        }
    }

    /// <summary>
    /// What a ribbon item is made from. Images are WPF images; they are held as objects, so the
    /// stand-in loads where WPF does not exist.
    /// </summary>
    public abstract class RibbonItemData
    {
        private object _toolTipImage;

        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        public ImageSource ToolTipImage { get => (ImageSource)_toolTipImage; set => _toolTipImage = value; }

        /// <summary>The stand-in has no F1: the item keeps no help.</summary>
        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
        }
    }

    /// <summary>What a button is made from: its text and its small and large images.</summary>
    public abstract class ButtonData : RibbonItemData
    {
        private object _image;
        private object _largeImage;

        protected ButtonData(string name, string text) : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }

        public ImageSource Image { get => (ImageSource)_image; set => _image = value; }

        public ImageSource LargeImage { get => (ImageSource)_largeImage; set => _largeImage = value; }
    }

    /// <summary>
    /// What a push button is made from: the command it runs (a class in an assembly file) and the
    /// class that tells whether it is enabled.
    /// </summary>
    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }

        public string AvailabilityClassName { get; set; }
    }

    /// <summary>What a split button is made from: a button whose members are added once it exists.</summary>
    public class SplitButtonData : ButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text)
        {
        }
    }

    /// <summary>What a text box is made from.</summary>
    public class TextBoxData : RibbonItemData
    {
        public TextBoxData(string name) : base(name)
        {
        }
    }

    /// <summary>What a combo box is made from; its members are added once it exists.</summary>
    public class ComboBoxData : RibbonItemData
    {
        public ComboBoxData(string name) : base(name)
        {
        }
    }

    /// <summary>What a combo box member is made from: its name, its text and the group it is listed under.</summary>
    public class ComboBoxMemberData : ButtonData
    {
        public ComboBoxMemberData(string name, string text) : base(name, text)
        {
        }

        public string GroupName { get; set; }
    }
}
