using System;
using System.Reflection;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceRigging.Resources;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// What a ribbon push button is made from: the panel it goes on, its texts, the command it runs
    /// (the full name of a class in this assembly), the class that tells whether it is enabled, its
    /// icon file names and its help.
    /// </summary>
    public class RevitPushButtonData
    {
        private readonly string _name;

        public RevitPushButtonData()
        {
        }

        public RevitPushButtonData(string name)
        {
            _name = name;
        }

        public string Label { get; set; }
        public RibbonPanel Panel { get; set; }
        public string Tooltip { get; set; }
        public string CommandNamespacePath { get; set; }
        public string IconImageName { get; set; }
        public string SmallIconImageName { get; set; }
        public string TooltipImageName { get; set; }
        public string LongDescription { get; set; }
        public string AvailabilityClassName { get; set; }
        public RevitContextualHelpData ContextualHelpData { get; set; }

        /// <summary>
        /// The button's name on its panel: the name given, else the label on one line.
        /// </summary>
        public string Name => _name ?? Label.Replace("\n", " ");

        /// <summary>
        /// Whether WPF's images are there to load the icons into. Under Mono they are not: asking
        /// for an icon could only fail (and the runtime warns of it on the console each time).
        /// </summary>
        private static readonly bool IconsLoad = Type.GetType(
            "System.Windows.Media.Imaging.BitmapImage, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null;

        /// <summary>
        /// The Revit button data. Without WPF (under Mono) the icons can't load, and the button is
        /// made without them.
        /// </summary>
        public PushButtonData Create()
        {
            var data = new PushButtonData(Name, Label, Assembly.GetExecutingAssembly().Location, CommandNamespacePath)
            {
                ToolTip = Tooltip,
                LongDescription = LongDescription,
                AvailabilityClassName = AvailabilityClassName
            };
            if (ContextualHelpData != null)
            {
                data.SetContextualHelp(ContextualHelpData.Create());
            }

            if (IconsLoad)
            {
                SetImages(data);
            }

            return data;
        }

        private void SetImages(PushButtonData data)
        {
            data.LargeImage = ResourceImage.GetIcon(IconImageName);
            data.Image = ResourceImage.GetIcon(SmallIconImageName);
            data.ToolTipImage = ResourceImage.GetIcon(TooltipImageName);
        }
    }
}
