using Autodesk.Revit.UI;
using ELDALIA.PerformanceRigging.Core;
using ELDALIA.PerformanceRigging.Resources.Images;
using ELDALIA.PerformanceSeating.Revit.core;

namespace ELDALIA.PerformanceRigging.UI
{
    /// <summary>
    /// Represents the settings panel
    /// </summary>
    class SettingsRibbonPanel
    {
        #region ======== Constructors ==========

        /// <summary>
        /// Constructor
        /// </summary>
        internal SettingsRibbonPanel()
        {

        }

        #endregion

        #region ======== Methods ==========

        /// <summary>
        /// Created a settings panel
        /// </summary>
        /// <param name="uiApp">Revit UI conrtrolled application</param>
        /// <param name="tabName">Name of the ribbon tab</param>
        /// <param name="helpFilePath">Path to the help file</param>
        internal RibbonPanel Create(UIControlledApplication uiApp, string tabName, string helpFilePath)
        {

            // This help data is built as a CHM file reference, while the lineset panel builds a
            // URL reference from the same kind of helpFilePath argument.
            string titleSettings = "Settings";
            
            // contextual help
            RevitContextualHelpData helpSettings = new RevitContextualHelpData(helpFilePath, ContextualHelpType.ChmFile);

            // create the panel
            RibbonPanel settingsPanel= uiApp.CreateRibbonPanel(tabName, titleSettings);

            // add controls
            AddControls(settingsPanel, helpSettings);

            return settingsPanel;

        }


        /// <summary>
        /// Create the buttons on the settings panel
        /// </summary>
        /// <param name="panel">The panel to add the buttons</param>
        /// <param name="contextualHelp">help</param>
        private void AddControls(RibbonPanel panel, RevitContextualHelpData contextualHelp)
        {

            // settings button: the window saves the project's settings, so it opens in a project
            RevitPushButton.Create(new RevitPushButtonData()
            {
                Label = "Settings",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Open The Settings Window",
                CommandNamespacePath = ShowSettingsCommand.GetPath(),
                IconImageName = ImageNames.BlankButton,
                SmallIconImageName = ImageNames.BlankButtonSmall,
                LongDescription = "Set the project's names, reference lines and row numbering, the user defaults and the licence.",
                AvailabilityClassName = AvailabilityProj.GetPath()
            });

            // help button
            string helpIcon = ImageNames.HelpIcon;
            string helpSmallIcon = ImageNames.HelpIconSmall;

            string helpLongDesc =
                "Provide help and a walkthrough of how to use the application.";

            // No name argument and no AvailabilityClassName are set, so Help is not gated by any
            // availability class and is enabled in family and project documents alike.
            RevitPushButtonData btnData = new RevitPushButtonData()
            {
                Label = "Help",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Open The Application Help File",
                CommandNamespacePath = ShowHelpCommand.GetPath(),
                IconImageName = helpIcon,
                SmallIconImageName = helpSmallIcon,
                LongDescription = helpLongDesc
            };           

            RevitPushButton.Create(btnData);

            // about button
            string aboutIcon = ImageNames.AboutIcon;
            string aboutSmallIcon = ImageNames.AboutIconSmall;

            string longDesc = "Show information about this application.";

            // Like Help, About has no availability class and so does not depend on the document
            // type or on any linesets.
            RevitPushButtonData btnDataAbout = new RevitPushButtonData()
            {
                Label = "About",
                Panel = panel,
                ContextualHelpData = contextualHelp,
                Tooltip = "Open About Window",
                CommandNamespacePath = ShowAboutCommand.GetPath(),
                IconImageName = aboutIcon,
                SmallIconImageName = aboutSmallIcon,
                LongDescription = longDesc
            };

            RevitPushButton.Create(btnDataAbout);
        }


        #endregion

    }
}
