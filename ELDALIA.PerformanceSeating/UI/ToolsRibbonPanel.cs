/*
 * Builds the "Tools" ribbon panel on an existing tab and fills it with seating tools. Create makes
 * the panel and a base help record that points at a compiled help (chm) file, then passes both to
 * AddControls. AddControls creates two split buttons, one for focus points and one for row
 * references, whose entries come from FocusPointSplitButtons and PlaceReferenceSplitButtons. Every
 * entry carries a command path, icons, an availability class and a help topic built from the base
 * help record. TemplateControls shows sample push, split, text box, combo box and stacked
 * controls, and its two event handlers copy user input into the RevitRibbonViewModel singleton.
 */
using Autodesk.Revit.UI;
using ELDALIA.PerformanceRigging.Resources;
using ELDALIA.PerformanceRigging.Resources.Images;
using ELDALIA.PerformanceSeating.Revit.core;

namespace ELDALIA.PerformanceSeating.UI;

/// <summary>
/// Tools ribbon panel
/// </summary>
internal class ToolsRibbonPanel
{
    /// <summary>
    /// The class has no fields, so every button built here depends only on the panel and help data
    /// passed into its methods.
    /// </summary>
    internal ToolsRibbonPanel() { }

    /// <summary>
    /// Creates the panel, adds the controls and returns the panel. tabName is used as given, so a
    /// tab with that name has to be on the ribbon before this runs.
    /// </summary>
    internal RibbonPanel Create(UIControlledApplication uiApp, string tabName, string helpFilePath)
    {
        // This is the caption shown under the panel on the tab.
        var panelName = "Tools";
        // This base help record names only the chm file. Each button then builds its own help
        // record from this one plus a topic path such as "placing-seats/placing-focus-point/".
        var contextualHelp =
            new RevitContextualHelpData(helpFilePath, ContextualHelpType.ChmFile);
        // The panel is created before any button data is built, because every button record sets
        // Panel to this object.
        var panel = uiApp.CreateRibbonPanel(tabName, panelName);
        // Controls are added only after the panel exists, since the button records need a live
        // panel to attach to.
        AddControls(panel, contextualHelp);
        // The same panel that was filled is returned, so the caller can adjust it further.
        return panel;
    }

    /// <summary>
    /// The header records for the split buttons set only Label, Panel and help. The commands, icons
    /// and availability come from the entries that the helper methods return.
    /// </summary>
    private void AddControls(RibbonPanel panel, RevitContextualHelpData contextualHelp) 
    {
        // BUTTON - FOCUS POINT - Focus Point

        var focusPointSplitButton = new RevitPushButtonData
        {
            Label = "Focus Point",
            Panel = panel,
            ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-focus-point/"),
        };

        // Joins the "Focus Point" header with the eight colour entries from FocusPointSplitButtons
        // into one split button on this panel.
        RevitSplitButton.Create(focusPointSplitButton, FocusPointSplitButtons(panel, contextualHelp));

        // BUTTON - Offset Edge to Reference - Offset Edge
        var offsetEdge = new RevitPushButtonData
        {
            Label = "Offset\nEdge",
            Panel = panel,
            Tooltip = "Creates row reference from existing edge",
            CommandNamespacePath = Revit.core.OffsetEdgeCommand.GetPath(),
            IconImageName = ImageNames.OffsetEdgeIcon,
            SmallIconImageName = ImageNames.OffsetEdgeIconSmall,
            LongDescription =
                "A correct row reference linetype must be selected.  An applicable slab edge may be selected and it is offset the required distance for the selected seat type",
            AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
            ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-reference-lines/")
        };

        // BUTTON - PLACE REFERENCE - Place Reference

        var rowReferenceSplitButton = new RevitPushButtonData
        {
            Label = "Row Reference",
            Panel = panel,
            ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-reference-lines/"),
        };
        // Joins the "Row Reference" header with the center and end entries from
        // PlaceReferenceSplitButtons into a second split button. Its help topic matches the topic
        // of both entries.
        RevitSplitButton.Create(rowReferenceSplitButton, PlaceReferenceSplitButtons(panel, contextualHelp));

        // BUTTON - CREATE SIGHTLINE - Create Sightline
        var sightLine = new RevitPushButtonData
        {
            Label = "Create\nSightline",
            Panel = panel,
            Tooltip = "Create a sightline in plan or section",
            CommandNamespacePath = Revit.core.ShowSightlineCommand.GetPath(),
            IconImageName = ImageNames.ShowSightlineIcon,
            SmallIconImageName = ImageNames.ShowSightlineIconSmall,
            LongDescription =
                "A detail line of specified linetype is drawn in plan or section from the selected seat or row to the focus point.",
            AvailabilityClassName = Revit.core.AvailabilityNo.GetPath(),
            ContextualHelpData = new RevitContextualHelpData(contextualHelp, "calculations/calculation-concepts/")
        };

        // BUTTON - CREATE VIEW / CAMERA - Create Camera View
        var createCameraView = new RevitPushButtonData
        {
            Label = "Camera",
            Panel = panel,
            Tooltip = "Create a camera view at a selected seat",
            CommandNamespacePath = Revit.core.CreateCameraViewCommand.GetPath(),
            IconImageName = ImageNames.PlaceCameraIcon,
            SmallIconImageName = ImageNames.PlaceCameraIconSmall,
            LongDescription =
                "A camera will be placed at eye level at the selected seat looking towards the focus point.",
            AvailabilityClassName = Revit.core.AvailabilityNo.GetPath(),
            ContextualHelpData = new RevitContextualHelpData(contextualHelp, "calculations/calculation-concepts/")
        };
    }

    /// <summary>
    /// Focus point split buttons
    /// </summary>
    private IList<RevitPushButtonData> FocusPointSplitButtons(
        RibbonPanel panel, RevitContextualHelpData contextualHelp)
    {
        // Starts empty and is filled by the single AddRange below, so the returned list holds
        // exactly the entries listed there.
        List<RevitPushButtonData> result = [];
        // One long description is shared by all eight colour entries. Only the label, tooltip,
        // command path and the two icon names differ between them.
        const string standardTooltip =
            "A uniquely named focus point is required for each row to establish orientation and perform section calculations.  A unique name will automatically be assigned to the focus point instance parameter PB_Name based on system settings default.  The name may be changed provided it remains unique.\n" +
            "Colors are for user preference to delineate different points in the model and do not have to be unique in the project.";

        // The entries go in this order: blue, cyan, green, magenta, orange, red, violet, yellow.
        // RevitSplitButton.Create receives them in the same order.
        result.AddRange([
            //BUTTON -  BLUE FOCUS POINT -Create blue focus point
            new RevitPushButtonData
            {
                // The "\n" splits the label across two lines on the button, so "Blue\nFocus Point"
                // shows as "Blue" over "Focus Point". The icons are given as literal file names
                // following "focus_point_<colour>.png", with a "_16x16" variant for the small
                // icon, rather than ImageNames constants.
                Label = "Blue\nFocus Point",
                Panel = panel,
                Tooltip = "Create a new blue focus point",
                CommandNamespacePath = Revit.core.CreateBlueFocusPointCommand.GetPath(),
                IconImageName = "focus_point_blue.png",
                SmallIconImageName = "focus_point_blue_16x16.png",
                LongDescription = standardTooltip,
                AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-focus-point/")
            },
            //BUTTON -  CYAN FOCUS POINT -Create cyan focus point
            new RevitPushButtonData
            {
                Label = "Cyan\nFocus Point",
                Panel = panel,
                Tooltip = "Create a new cyan focus point",
                CommandNamespacePath = Revit.core.CreateCyanFocusPointCommand.GetPath(),
                IconImageName = "focus_point_cyan.png",
                SmallIconImageName = "focus_point_cyan_16x16.png",
                LongDescription = standardTooltip,
                AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-focus-point/")
            },
            //BUTTON -  GREEN FOCUS POINT -Create green focus point
            new RevitPushButtonData
            {
                Label = "Green\nFocus Point",
                Panel = panel,
                Tooltip = "Create a new green focus point",
                CommandNamespacePath = Revit.core.CreateGreenFocusPointCommand.GetPath(),
                IconImageName = "focus_point_green.png",
                SmallIconImageName = "focus_point_green_16x16.png",
                LongDescription = standardTooltip,
                AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-focus-point/")
            },
            //BUTTON -  MAGENTA FOCUS POINT -Create magenta focus point
            new RevitPushButtonData
            {
                Label = "Magenta\nFocus Point",
                Panel = panel,
                Tooltip = "Create a new magenta focus point",
                CommandNamespacePath = Revit.core.CreateMagentaFocusPointCommand.GetPath(),
                IconImageName = "focus_point_magenta.png",
                SmallIconImageName = "focus_point_magenta_16x16.png",
                LongDescription = standardTooltip,
                AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-focus-point/")
            },
            //BUTTON -  ORANGE FOCUS POINT -Create orange focus point
            new RevitPushButtonData
            {
                Label = "Orange\nFocus Point",
                Panel = panel,
                Tooltip = "Create a new orange focus point",
                CommandNamespacePath = Revit.core.CreateOrangeFocusPointCommand.GetPath(),
                IconImageName = "focus_point_orange.png",
                SmallIconImageName = "focus_point_orange_16x16.png",
                LongDescription = standardTooltip,
                AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-focus-point/")
            },
            //BUTTON -  RED FOCUS POINT -Create red focus point
            new RevitPushButtonData
            {
                Label = "Red\nFocus Point",
                Panel = panel,
                Tooltip = "Create a new red focus point",
                CommandNamespacePath = Revit.core.CreateRedFocusPointCommand.GetPath(),
                IconImageName = "focus_point_red.png",
                SmallIconImageName = "focus_point_red_16x16.png",
                LongDescription = standardTooltip,
                AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-focus-point/")
            },
            //BUTTON -  VIOLET FOCUS POINT -Create violet focus point
            new RevitPushButtonData
            {
                Label = "Violet\nFocus Point",
                Panel = panel,
                Tooltip = "Create a new violet focus point",
                CommandNamespacePath = Revit.core.CreateVioletFocusPointCommand.GetPath(),
                IconImageName = "focus_point_violet.png",
                SmallIconImageName = "focus_point_violet_16x16.png",
                LongDescription = standardTooltip,
                AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-focus-point/")
            },
            //BUTTON -  YELLOW FOCUS POINT -Create yellow focus point
            new RevitPushButtonData
            {
                Label = "Yellow\nFocus Point",
                Panel = panel,
                Tooltip = "Create a new yellow focus point",
                CommandNamespacePath = Revit.core.CreateYellowFocusPointCommand.GetPath(),
                IconImageName = "focus_point_yellow.png",
                SmallIconImageName = "focus_point_yellow_16x16.png",
                LongDescription = standardTooltip,
                AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                ContextualHelpData = new RevitContextualHelpData(contextualHelp, "placing-seats/placing-focus-point/")
            }
        ]);
        // Returns eight records that all use AvailabilitySeatCommand and the focus-point help
        // topic. Each one points to the create command for its own colour.
        return result;
    }

    /// <summary>
    /// Place reference split buttons
    /// </summary>
    private IList<RevitPushButtonData> PlaceReferenceSplitButtons(
        RibbonPanel panel, RevitContextualHelpData contextualHelp)
    {
        // Starts empty and receives exactly the two entries added below.
        List<RevitPushButtonData> result = [];
        // Both reference entries share this description. It tells the user to select a row
        // reference linetype before placing the line.
        const string standardTooltip =
            "An appropriate row reference linetype must be selected and is drawn at the desired location.";
        // The center entry comes first and the end entry second, and they are passed to the split
        // button in that order.
        result.AddRange([
                // BUTTON - PLACE CENTER REFERENCE - Place Reference Center
                new RevitPushButtonData
                {
                    // Unlike the focus-point entries, these take their icon names from ImageNames
                    // constants. Both use AvailabilitySeatCommand and the reference-lines help
                    // topic.
                    Label = "Place Center\nReference",
                    Panel = panel,
                    Tooltip = "Place a center row reference",
                    CommandNamespacePath = Revit.core.PlaceReferenceCenterCommand.GetPath(),
                    IconImageName = ImageNames.PlaceReferenceCenterIcon,
                    SmallIconImageName = ImageNames.PlaceReferenceCenterIconSmall,
                    LongDescription = standardTooltip,
                    AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                    ContextualHelpData = new RevitContextualHelpData(contextualHelp,
                        "placing-seats/placing-reference-lines/")
                },
                // BUTTON - PLACE END REFERENCE - Place Reference End
                new RevitPushButtonData
                {
                    Label = "Place End\nReference",
                    Panel = panel,
                    Tooltip = "Place an end row reference",
                    CommandNamespacePath = Revit.core.PlaceReferenceEndCommand.GetPath(),
                    IconImageName = ImageNames.PlaceReferenceEndIcon,
                    SmallIconImageName = ImageNames.PlaceReferenceEndIconSmall,
                    LongDescription = standardTooltip,
                    AvailabilityClassName = Revit.core.AvailabilitySeatCommand.GetPath(),
                    ContextualHelpData = new RevitContextualHelpData(contextualHelp,
                        "placing-seats/placing-reference-lines/")
                }
            ]
        );

        // Returns two records, one pointing to PlaceReferenceCenterCommand and one to
        // PlaceReferenceEndCommand.
        return result;
    }


    /// <summary>
    /// These buttons and split buttons are here as templates.
    /// </summary>
    private void TemplateControls(RibbonPanel panel)
    {
        // A Revit specific Push Button is created rather than the general ones included in this class. 
        var showPaneButton = RevitPushButton.Create(new RevitPushButtonData("Show_Dockable_Pane")
        {
            Label = "Show\nPane",
            Panel = panel,
            Tooltip = "Tooltip Sample",
            CommandNamespacePath = Revit.core.ToggleSeatPropertiesPagePaneCommand.GetPath(),
            IconImageName = "blank_button.png",
            TooltipImageName = "blank_button.png",
            SmallIconImageName = "blank_button_16x16.png",
            LongDescription = "This is a long description for the ToolTip",
            AvailabilityClassName = PerformanceRigging.Core.AvailabilityProj.GetPath()
        });
        // Publishing the button for use in the ViewModel
        Revit.core.RevitRibbonViewModel.Instance.ShowPagePushButton = showPaneButton;

        // To make a Regular Split Button using "RevitSplitButton",
        // Two steps are required; 1) Create a list of RevitPushButton data.
        IList<RevitPushButtonData> pushButtonDataList =
            new List<RevitPushButtonData>();

        // This is entry 1 of 3 for the sample split button. All three entries run
        // SampleRevitCommand and use AvailabilityProj, and they differ only by label number.
        pushButtonDataList.Add(new RevitPushButtonData
        {
            Label = "Split\nButton 1",
            Panel = panel,
            Tooltip = "Tooltip Sample",
            CommandNamespacePath = Revit.core.SampleRevitCommand.GetPath(),
            IconImageName = "blank_button.png",
            TooltipImageName = "blank_button.png",
            SmallIconImageName = "blank_button_16x16.png",
            LongDescription = "This is a long description for the ToolTip",
            AvailabilityClassName = PerformanceRigging.Core.AvailabilityProj.GetPath()
        });

        // Entry 2 of 3, the same as entry 1 apart from its label.
        pushButtonDataList.Add(new RevitPushButtonData
        {
            Label = "Split\nButton 2",
            Panel = panel,
            Tooltip = "Tooltip Sample",
            CommandNamespacePath = Revit.core.SampleRevitCommand.GetPath(),
            IconImageName = "blank_button.png",
            TooltipImageName = "blank_button.png",
            SmallIconImageName = "blank_button_16x16.png",
            LongDescription = "This is a long description for the ToolTip",
            AvailabilityClassName = PerformanceRigging.Core.AvailabilityProj.GetPath()
        });
        // Entry 3 of 3. The list now holds three records, which are passed with a label-only
        // header to RevitSplitButton.Create.
        pushButtonDataList.Add(new RevitPushButtonData
        {
            Label = "Split\nButton 3",
            Panel = panel,
            Tooltip = "Tooltip Sample",
            CommandNamespacePath = Revit.core.SampleRevitCommand.GetPath(),
            IconImageName = "blank_button.png",
            TooltipImageName = "blank_button.png",
            SmallIconImageName = "blank_button_16x16.png",
            LongDescription = "This is a long description for the ToolTip",
            AvailabilityClassName = PerformanceRigging.Core.AvailabilityProj.GetPath()
        });

        // 2) Create the Split button with the list of buttons and parent panel
        _ = RevitSplitButton.Create(
            new RevitPushButtonData
            {
                Label = "Split\nButton",
                Panel = panel,
            }, pushButtonDataList);

        // Textbox
        var ribbonItemDataText = new TextBoxData("TextBoxName");
        // AddItem returns a general RibbonItem, so it is cast to TextBox to reach the text-box
        // properties set below.
        var textBox = panel.AddItem(ribbonItemDataText) as TextBox;
        // The tooltip is short text shown on hover, and LongDescription adds the extended text of
        // the tooltip.
        textBox.ToolTip = "Tooltip Sample";
        textBox.LongDescription = "This is a long description for the ToolTip";
        // ResourceImage.GetIcon loads images by file name from the resources. The check mark is
        // the image shown in the box, and the blank image goes in the tooltip.
        textBox.Image = ResourceImage.GetIcon("checkmark_16x16.png");
        textBox.ToolTipImage = ResourceImage.GetIcon("blank_button_16x16.png");
        // PromptText appears in the box while it is empty.
        textBox.PromptText = "Prompt";
        // The width of 150 sets how wide the box is on the panel.
        textBox.Width = 150;
        // With this set, clicking the image raises EnterPressed just as pressing Enter does, so
        // both routes reach ProcessTextBox.
        textBox.ShowImageAsButton = true;
        // Wires the box to ProcessTextBox, which copies the typed value into the view model each
        // time Enter is pressed.
        textBox.EnterPressed += ProcessTextBox;

        // The name "ComboBoxName" identifies the combo box item, while the visible caption is set
        // through ItemText below.
        var ribbonItemDataCombo = new ComboBoxData("ComboBoxName");

        // The result of AddItem is cast to ComboBox to set its text, tooltip and image and to add
        // members.
        var combobox = panel.AddItem(ribbonItemDataCombo) as ComboBox;
        combobox.ItemText = "Combo Box";
        combobox.ToolTip = "Tooltip Sample";
        combobox.LongDescription = "This is a long description for the ToolTip";
        combobox.Image = ResourceImage.GetIcon("blank_button_16x16.png");

        // Each member takes its name as the first argument and its display text as the second; for
        // example, the name "Select2" pairs with the text "Selection 2". GroupName puts four
        // members under "Group 1" and two under "Group 2" in the drop-down.
        var comboBoxMemberData =
            new List<ComboBoxMemberData>
            {
                new("Select1", "Selection 1")
                {
                    // Every member uses the same blank 16x16 image.
                    Image = ResourceImage.GetIcon("blank_button_16x16.png"), GroupName = "Group 1"
                },
                new("Select2", "Selection 2")
                {
                    Image = ResourceImage.GetIcon("blank_button_16x16.png"), GroupName = "Group 1"
                },
                new("Select3", "Selection 3")
                {
                    Image = ResourceImage.GetIcon("blank_button_16x16.png"), GroupName = "Group 1"
                },
                new("Select4", "Selection 4")
                {
                    Image = ResourceImage.GetIcon("blank_button_16x16.png"), GroupName = "Group 1"
                },
                new("SelectA", "Selection A")
                {
                    Image = ResourceImage.GetIcon("blank_button_16x16.png"), GroupName = "Group 2"
                },
                new("SelectB", "Selection B")
                {
                    Image = ResourceImage.GetIcon("blank_button_16x16.png"), GroupName = "Group 2"
                }
            };

        // Members are added one at a time in list order, so the drop-down lists Selection 1 to 4,
        // then A and B.
        foreach (var cmbData in comboBoxMemberData)
        {
            // The member object returned by AddItem is discarded, because the handlers read
            // members through Current and the event arguments.
            _ = combobox.AddItem(cmbData);
        }

        // Sample code for some event handlers... 
        combobox.CurrentChanged += ComboBox_CurrentChanged;
        // Current is read right after the members are added and before any user change, so the
        // view model holds display text from the start. CurrentChanged then keeps that value up to
        // date.
        Revit.core.RevitRibbonViewModel.Instance.RibbonComboBox = combobox.Current.ItemText;

        // Stacked Button
        panel.AddSeparator();

        // The stacked buttons use the 16x16 image as their large icon as well, since items in a
        // stack are drawn at small size.
        var stackData1 = new RevitPushButtonData
        {
            Label = "Stack\nButton 1",
            Panel = panel,
            Tooltip = "Tooltip Sample",
            CommandNamespacePath = Revit.core.SampleRevitCommand.GetPath(),
            IconImageName = "blank_button_16x16.png",
            TooltipImageName = "blank_button.png",
            SmallIconImageName = "blank_button_16x16.png",
            LongDescription = "This is a long description for the ToolTip",
            AvailabilityClassName = PerformanceRigging.Core.AvailabilityProj.GetPath()
        }.Create();

        // Second stacked entry, the same as the first apart from its label.
        var stackData2 = new RevitPushButtonData
        {
            Label = "Stack\nButton 2",
            Panel = panel,
            Tooltip = "Tooltip Sample",
            CommandNamespacePath = Revit.core.SampleRevitCommand.GetPath(),
            IconImageName = "blank_button_16x16.png",
            TooltipImageName = "blank_button.png",
            SmallIconImageName = "blank_button_16x16.png",
            LongDescription = "This is a long description for the ToolTip",
            AvailabilityClassName = PerformanceRigging.Core.AvailabilityProj.GetPath()
        }.Create();

        // Third stacked entry, the same as the others apart from its label.
        var stackData3 = new RevitPushButtonData
        {
            Label = "Stack\nButton 3",
            Panel = panel,
            Tooltip = "Tooltip Sample",
            CommandNamespacePath = Revit.core.SampleRevitCommand.GetPath(),
            IconImageName = "blank_button_16x16.png",
            TooltipImageName = "blank_button.png",
            SmallIconImageName = "blank_button_16x16.png",
            LongDescription = "This is a long description for the ToolTip",
            AvailabilityClassName = PerformanceRigging.Core.AvailabilityProj.GetPath()
        }.Create();

        // AddStackedItems places the three items in one column of the panel and returns them in
        // the order they were passed.
        var buttons = panel.AddStackedItems(
            stackData1,
            stackData2,
            stackData3);
        if (buttons.Count() > 1)
        {
            // The items are read by index in the order they were passed: stackData1, stackData2,
            // then stackData3.
            var button1 = buttons[0];
            var button2 = buttons[1];
            var button3 = buttons[2];
        }
    }

    #region Test Code for Event Handlers

    /// <summary>
    /// Runs on Enter or an image click in the sample text box. It reads the value from the sender,
    /// so it works for whichever text box it is attached to.
    /// </summary>
    private void ProcessTextBox(object sender, Autodesk.Revit.UI.Events.TextBoxEnterPressedEventArgs args)
    {
        // Value is an object, and the "as string" cast yields null when it does not hold a string.
        // That null is then stored as is.
        var textValue = (sender as TextBox).Value as string;
        // The view model singleton is the only place the typed text is kept.
        Revit.core.RevitRibbonViewModel.Instance.RibbonTextBox = textValue;
    }

    /// <summary>
    /// Runs each time the user picks a different member of the sample combo box.
    /// </summary>
    private void ComboBox_CurrentChanged(object sender,
        Autodesk.Revit.UI.Events.ComboBoxCurrentChangedEventArgs e)
    {
        // NewValue is the member just selected. ItemText is its display text, so choosing the
        // member named "SelectB" gives "Selection B".
        var itemName =
            e.NewValue.ItemText;
        // The same view model field is set when the combo box is first filled, so it always holds
        // display text and never the member name.
        Revit.core.RevitRibbonViewModel.Instance.RibbonComboBox = itemName;
    }

    #endregion
}
