/*
 * Backs a settings panel for two reference line styles, a center style and an end style, which
 * exist as line subcategories in the current Revit document. A single shared instance is built on
 * first access. Building it reads the prefix, descriptors, colours and weights from
 * RevitProjectSettings.Instance, and lets the live subcategory colour and weight overwrite the
 * stored ones when they differ. If a subcategory is missing or has no weight, the panel is
 * disabled and the reset option is shown instead. The host then calls VerifySettingsChanged to
 * detect edits, UpdateSettings to push edits into the document and project settings, and
 * UpdateDefaultSettings to save them as defaults. CloseSettings drops the instance so the next
 * access rebuilds it from current state.
 */
using Autodesk.Revit.DB;
using ELDALIA.MVVMToolkit.DialogServices;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;
using Color = Autodesk.Revit.DB.Color;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ELDALIA.PerformanceSeating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class ProjectReferenceLineSubControlViewModel : BaseDialogViewModel
    {
        #region Private Properties
        /// <summary>
        /// Lazily created shared instance. CloseSettings sets it back to null, so the next Instance
        /// read builds a new view model that rereads the settings and the document.
        /// </summary>
        private static ProjectReferenceLineSubControlViewModel _instance;

        /// <summary>
        /// A subcategory name is the prefix followed by a descriptor. For example, a prefix "P-"
        /// and a center descriptor "Mid" give the name "P-Mid".
        /// </summary>
        private string _stylePrefix;
        private string _centerStyleDescriptor;
        private string _endStyleDescriptor;

        /// <summary>
        /// Colours are kept as strings made by Converters.ConvertRevitColorToString. The verify
        /// methods convert the stored Revit colours the same way before comparing them as strings.
        /// </summary>
        private string _centerLineColor;
        private string _endLineColor;

        /// <summary>
        /// List of choices from LineWeightData.Populate. The two selected weights are taken from
        /// this list by matching on LineWeight.
        /// </summary>
        private ObservableCollection<LineWeightData> _lineWeight;

        private LineWeightData _selectedCenterLineWeight;
        private LineWeightData _selectedEndLineWeight;

        /// <summary>
        /// SettingsEnabled and ResetVisible are only ever set together, as opposites, by
        /// EnableSettings and DisableSettings.
        /// </summary>
        private bool _settingsEnabled;

        private bool _resetVisible;

        private ICommand _resetLinestyleCommand;
        #endregion Private Properties

        #region Exposed Properties
        /// <summary>
        /// The first read runs the private constructor, which immediately reads project settings
        /// and queries the current document for both subcategories.
        /// </summary>
        public static ProjectReferenceLineSubControlViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProjectReferenceLineSubControlViewModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Also raises LineStyleExample, because the example text is computed from the prefix.
        /// </summary>
        public string StylePrefix
        {
            get 
            { 
                return _stylePrefix; 
            }
            set 
            { 
                _stylePrefix = value;
                OnPropertyChanged(nameof(StylePrefix));
                OnPropertyChanged(nameof(LineStyleExample));
            }
        }
        /// <summary>
        /// Also raises LineStyleExample, because the example is the prefix followed by this
        /// descriptor.
        /// </summary>
        public string CenterStyleDescriptor
        {
            get
            {
                return _centerStyleDescriptor;
            }
            set
            {
                _centerStyleDescriptor = value;
                OnPropertyChanged(nameof(CenterStyleDescriptor));
                OnPropertyChanged(nameof(LineStyleExample));
            }
        }
        public string EndStyleDescriptor
        {
            get
            {
                return _endStyleDescriptor;
            }
            set
            {
                _endStyleDescriptor = value;
                OnPropertyChanged(nameof(EndStyleDescriptor));
                OnPropertyChanged(nameof(LineStyleExample));
            }
        }
        /// <summary>
        /// Has no backing field and is recomputed on each read. The setters of its inputs raise
        /// change notification for it so bound views refresh.
        /// </summary>
        public string LineStyleExample
        {
            get
            {
                return GetLineStyleExample();
            }
        }
        public string CenterLineColor 
        { 
            get 
            { 
                return _centerLineColor; 
            }
            set 
            {
                _centerLineColor = value;
                OnPropertyChanged(nameof(CenterLineColor));
            }
        }
        public string EndLineColor
        {
            get
            {
                return _endLineColor;
            }
            set
            {
                _endLineColor = value;
                OnPropertyChanged(nameof(EndLineColor));
            }
        }
        public ObservableCollection<LineWeightData> LineWeight 
        { 
            get 
            { 
                return _lineWeight; 
            } 
            set 
            { 
                _lineWeight = value;
                OnPropertyChanged(nameof(LineWeight));
            }
        }
        public LineWeightData SelectedCenterLineWeight
        {
            get
            {
                return _selectedCenterLineWeight;
            }
            set
            {
                _selectedCenterLineWeight = value;
                OnPropertyChanged(nameof(SelectedCenterLineWeight));
            }
        }
        public LineWeightData SelectedEndLineWeight
        {
            get
            {
                return _selectedEndLineWeight;
            }
            set
            {
                _selectedEndLineWeight = value;
                OnPropertyChanged(nameof(SelectedEndLineWeight));
            }
        }
        public bool SettingsEnabled 
        { 
            get 
            { 
                return _settingsEnabled; 
            } 
            set 
            { 
                _settingsEnabled = value;
                OnPropertyChanged(nameof(SettingsEnabled));
            }
        }
        public bool ResetVisible
        {
            get
            {
                return _resetVisible;
            }
            set
            {
                _resetVisible = value;
                OnPropertyChanged(nameof(ResetVisible));
            }
        }
        /// <summary>
        /// The setter raises no change notification. The constructor assigns the backing field
        /// directly before any binding exists.
        /// </summary>
        public ICommand ResetLinestyleCommand 
        { 
            get 
            {
                return _resetLinestyleCommand;
            }
            set
            {
                _resetLinestyleCommand = value;
            }
        }
        #endregion Exposed Properties

        #region Events
        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check when nobody has
        /// subscribed.
        /// </summary>
        public event EventHandler ResetLinestyleClicked = (a, e) => { };
        #endregion Events

        #region Public Methods
        /// <summary>
        /// Private, so instances can only be obtained through Instance. The command is wired before
        /// PopulateProperties runs.
        /// </summary>
        private ProjectReferenceLineSubControlViewModel()
        {
            _resetLinestyleCommand = new RelayCommand(OnResetLinestyleButtonClicked);

            PopulateProperties();
        }

        #region Initialization
        /// <summary>
        /// EnableSettings runs first so every repopulation starts enabled. Any DisableSettings call
        /// made later in this sequence, for a missing subcategory or a null weight, is the one that
        /// sticks.
        /// </summary>
        private void PopulateProperties()
        {
            EnableSettings();

            PopulateStylePrefix();
            PopulateCenterStyleName();
            PopulateEndStyleName();

            PopulateCenterLineColor();
            PopulateEndLineColor();

            PopulateLineWeightData();
        }

        /// <summary>
        /// Uses only the prefix and the center descriptor. In C#, a null part concatenates as an
        /// empty string.
        /// </summary>
        private string GetLineStyleExample()
        {
            return StylePrefix + CenterStyleDescriptor;
        }

        private void PopulateStylePrefix()
        {
            StylePrefix = RevitProjectSettings.Instance.LineStylePrefix;
        }

        private void PopulateCenterStyleName()
        {
            CenterStyleDescriptor = RevitProjectSettings.Instance.LineStyleCenterDescriptor;
        }

        private void PopulateEndStyleName()
        {
            EndStyleDescriptor = RevitProjectSettings.Instance.LineStyleEndDescriptor;
        }

        /// <summary>
        /// The document wins here. When the subcategory exists and its colour differs, the stored
        /// setting is overwritten, and the displayed string is derived from that stored value. When
        /// it does not exist, ConfirmCategoryExists has already disabled the settings, and
        /// CenterLineColor keeps its previous value.
        /// </summary>
        private void PopulateCenterLineColor()
        {
            string name = RevitProjectSettings.Instance.LineStyleCenterName;
            if (ConfirmCategoryExists(name))
            {
                // The subcategory is looked up again here, even though ConfirmCategoryExists
                // already found it, because that method returns only a bool.
                Category category = LineCommands.GetLineStyleSubCategory(name, RevitDocument.CurrentDocument);

                if (category.LineColor != RevitProjectSettings.Instance.LineStyleCenterColor)
                {
                    RevitProjectSettings.Instance.LineStyleCenterColor = category.LineColor;
                }

                CenterLineColor = Converters.ConvertRevitColorToString(RevitProjectSettings.Instance.LineStyleCenterColor);
            }
        }

        /// <summary>
        /// Same reconciliation as the center colour, applied to the end subcategory and the stored
        /// end colour.
        /// </summary>
        private void PopulateEndLineColor()
        {
            string name = RevitProjectSettings.Instance.LineStyleEndName;
            if (ConfirmCategoryExists(name))
            {
                Category category = LineCommands.GetLineStyleSubCategory(name, RevitDocument.CurrentDocument);

                if (category.LineColor != RevitProjectSettings.Instance.LineStyleEndColor)
                {
                    RevitProjectSettings.Instance.LineStyleEndColor = category.LineColor;
                }
                EndLineColor = Converters.ConvertRevitColorToString(RevitProjectSettings.Instance.LineStyleEndColor);
            }
        }

        private void PopulateLineWeightData()
        {
            // The list must be assigned before the two selection steps below, because both search
            // it.
            LineWeight = LineWeightData.Populate();
            
            PopulateCenterLineWeight();
            PopulateEndLineWeight();
        }

        /// <summary>
        /// Reconciles the stored center weight with the document. For example, with a stored weight
        /// of 3 and a document weight of 5, the stored value becomes 5 and the entry with
        /// LineWeight 5 is selected. If the document weight is null, settings are disabled and the
        /// stored value is left as it was.
        /// </summary>
        private void PopulateCenterLineWeight()
        {
            string name = RevitProjectSettings.Instance.LineStyleCenterName;
            GraphicsStyleType type = RevitProjectSettings.Instance.LineStyleType;
            if (ConfirmCategoryExists(name))
            {
                Category category = LineCommands.GetLineStyleSubCategory(name, RevitDocument.CurrentDocument);

                if (category.GetLineWeight(type) != RevitProjectSettings.Instance.CenterLineStyleWeight)
                {
                    if (category.GetLineWeight(type) != null)
                    {
                        RevitProjectSettings.Instance.CenterLineStyleWeight = category.GetLineWeight(type).Value;
                    }
                    else
                    {
                        DisableSettings();
                    }
                }

                // FirstOrDefault yields null when no list entry carries the stored weight.
                SelectedCenterLineWeight = LineWeight.FirstOrDefault(x => x.LineWeight == RevitProjectSettings.Instance.CenterLineStyleWeight);
            }
        }

        /// <summary>
        /// Same reconciliation as the center weight, using the end subcategory and
        /// EndLineStyleWeight.
        /// </summary>
        private void PopulateEndLineWeight()
        {
            string name = RevitProjectSettings.Instance.LineStyleEndName;
            GraphicsStyleType type = RevitProjectSettings.Instance.LineStyleType;
            if (ConfirmCategoryExists(name))
            {
                Category category = LineCommands.GetLineStyleSubCategory(name, RevitDocument.CurrentDocument);

                if (category.GetLineWeight(type) != RevitProjectSettings.Instance.EndLineStyleWeight)
                {
                    if (category.GetLineWeight(type) != null)
                    {
                        RevitProjectSettings.Instance.EndLineStyleWeight = category.GetLineWeight(type).Value;
                    }
                    else
                    {
                        DisableSettings();
                    }
                }

                SelectedEndLineWeight = LineWeight.FirstOrDefault(x => x.LineWeight == RevitProjectSettings.Instance.EndLineStyleWeight);
            }
        }

        /// <summary>
        /// Subscribers are notified before the subcategories are recreated. The confirmation dialog
        /// appears only after ResetLineStyles has repopulated the properties.
        /// </summary>
        private void OnResetLinestyleButtonClicked(object parameter)
        {
            ResetLinestyleClicked(this, EventArgs.Empty);

            ResetLineStyles();

            DialogOk.Show("Line Styles Created.\n\nNote that all existing reference line subcategories should be manually changed to the new styles to ensure they work with the seating routine.  See help documentation for more information.", "Reset", DialogImage.Information);
        }


        /// <summary>
        /// Besides reporting existence, this switches the panel into reset mode whenever a lookup
        /// fails. Each populate step that finds no subcategory therefore leaves the settings
        /// disabled.
        /// </summary>
        private bool ConfirmCategoryExists(string categoryName)
        {
            Category category = LineCommands.GetLineStyleSubCategory(categoryName, RevitDocument.CurrentDocument);
            if (category == null)
            {
                DisableSettings();
                return false;
            }
            return true;
        }

        private void EnableSettings()
        {
            SettingsEnabled = true;

            ResetVisible = false;
        }

        private void DisableSettings()
        {
            SettingsEnabled = false;

            ResetVisible = true;
        }
        #endregion Initialization

        #region Verify Revisions
        /// <summary>
        /// Compares the view model's values against RevitProjectSettings.Instance and stops at the
        /// first difference. While settings are disabled, it returns false whatever has been
        /// edited.
        /// </summary>
        public bool VerifySettingsChanged()
        {
            if (SettingsEnabled)
            {
                if (VerifyStylePrefixChanged() || 
                    VerifyCenterLinestyleNameChanged() || 
                    VerifyEndLinestyleNameChanged() || 
                    VerifyCenterLineColorChanged() || 
                    VerifyEndLineColorChanged() ||
                    VerifyCenterLineweightChanged() ||
                    VerifyEndLineweightChanged())
                {
                    return true;
                }
            }
            return false;
        }

        private bool VerifyStylePrefixChanged()
        {
            return StylePrefix != RevitProjectSettings.Instance.LineStylePrefix;
        }

        private bool VerifyCenterLinestyleNameChanged()
        {
            return CenterStyleDescriptor != RevitProjectSettings.Instance.LineStyleCenterDescriptor;
        }

        private bool VerifyEndLinestyleNameChanged()
        {
            return EndStyleDescriptor != RevitProjectSettings.Instance.LineStyleEndDescriptor;
        }

        /// <summary>
        /// A colour counts as changed when the edited string differs from the stored colour's
        /// string form. A failed document update leaves the stored colour unchanged, so the edit
        /// still reads as changed afterwards.
        /// </summary>
        private bool VerifyCenterLineColorChanged()
        {
            return CenterLineColor != Converters.ConvertRevitColorToString(RevitProjectSettings.Instance.LineStyleCenterColor);
        }

        private bool VerifyEndLineColorChanged()
        {
            return EndLineColor != Converters.ConvertRevitColorToString(RevitProjectSettings.Instance.LineStyleEndColor);
        }

        /// <summary>
        /// Compares the LineWeight of the selected entry with the stored integer weight.
        /// </summary>
        private bool VerifyCenterLineweightChanged()
        {
            return SelectedCenterLineWeight.LineWeight != RevitProjectSettings.Instance.CenterLineStyleWeight;
        }

        private bool VerifyEndLineweightChanged()
        {
            return SelectedEndLineWeight.LineWeight != RevitProjectSettings.Instance.EndLineStyleWeight;
        }
        #endregion Verify Revisions

        #region Update Project Settings
        /// <summary>
        /// The prefix step runs first and itself calls both name updates, so each name update is
        /// invoked twice. The colour and weight steps read LineStyleCenterName and LineStyleEndName
        /// only after the name steps have run. Nothing happens while settings are disabled.
        /// </summary>
        public void UpdateSettings()
        {
            if (SettingsEnabled)
            {
                UpdateLineStylePrefixSetting();
                UpdateCenterLinestyleNameSetting();
                UpdateEndLinestyleNameSetting();
                UpdateCenterLineColorSetting();
                UpdateEndLineColorSetting();
                UpdateCenterLineweightSetting();
                UpdateEndLineweightSetting();
            }
        }

        private void UpdateLineStylePrefixSetting()
        {
            // Because && short-circuits, a failed center rename, which has already shown its error
            // dialog, skips the end rename here. The prefix is stored only when both renames
            // report success.
            if (UpdateCenterLinestyleNameSetting() && UpdateEndLinestyleNameSetting())
            {
                RevitProjectSettings.Instance.LineStylePrefix = StylePrefix;
            }
        }

        /// <summary>
        /// The new name is built from the edited prefix, not the stored one. On success, only the
        /// descriptor is written back to the settings. On failure, an error dialog is shown and
        /// false is returned.
        /// </summary>
        private bool UpdateCenterLinestyleNameSetting()
        {
            string newName = StylePrefix + CenterStyleDescriptor;
            string originalName = RevitProjectSettings.Instance.LineStyleCenterName;

            if (UpdateLinestyleNameInDocument(newName, originalName))
            {
                RevitProjectSettings.Instance.LineStyleCenterDescriptor = CenterStyleDescriptor;
                return true;
            }
            else
            {
                DialogOk.Show("Error updating line style name.  Please Re-initialize the project", "Error", DialogImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Same as the center rename, using the end descriptor and LineStyleEndName.
        /// </summary>
        private bool UpdateEndLinestyleNameSetting()
        {
            string newName = StylePrefix + EndStyleDescriptor;
            string originalName = RevitProjectSettings.Instance.LineStyleEndName;

            if (UpdateLinestyleNameInDocument(newName, originalName))
            {
                RevitProjectSettings.Instance.LineStyleEndDescriptor = EndStyleDescriptor;
                return true;
            }
            else
            {
                DialogOk.Show("Error updating line style name.  Please Re-initialize the project", "Error", DialogImage.Error);
                return false;
            }
        }

        /// <summary>
        /// The document is updated first. The stored colour changes only if that update reports
        /// success.
        /// </summary>
        private void UpdateCenterLineColorSetting()
        {
            Color center = Converters.ConvertStringToRevitColor(CenterLineColor);
            string name = RevitProjectSettings.Instance.LineStyleCenterName;

            if (UpdateLinestyleColorInDocument(name, center))
            {
                RevitProjectSettings.Instance.LineStyleCenterColor = center;
            }
        }

        /// <summary>
        /// Same as the center colour update, applied to the end subcategory.
        /// </summary>
        private void UpdateEndLineColorSetting()
        {
            Color end = Converters.ConvertStringToRevitColor(EndLineColor);
            string name = RevitProjectSettings.Instance.LineStyleEndName;

            if (UpdateLinestyleColorInDocument(name, end))
            {
                RevitProjectSettings.Instance.LineStyleEndColor = end;
            }
        }

        /// <summary>
        /// The document weight is updated first, using the stored LineStyleType. The stored weight
        /// changes only on success.
        /// </summary>
        private void UpdateCenterLineweightSetting()
        {
            int weight = SelectedCenterLineWeight.LineWeight;
            string name = RevitProjectSettings.Instance.LineStyleCenterName;
            GraphicsStyleType type = RevitProjectSettings.Instance.LineStyleType;

            if (UpdateLineweightInDocument(name, weight, type))
            {
                RevitProjectSettings.Instance.CenterLineStyleWeight = weight;
            }
        }

        /// <summary>
        /// Same as the center weight update, applied to the end subcategory and EndLineStyleWeight.
        /// </summary>
        private void UpdateEndLineweightSetting()
        {
            int weight = SelectedEndLineWeight.LineWeight;
            string name = RevitProjectSettings.Instance.LineStyleEndName;
            GraphicsStyleType type = RevitProjectSettings.Instance.LineStyleType;

            if (UpdateLineweightInDocument(name, weight, type))
            {
                RevitProjectSettings.Instance.EndLineStyleWeight = weight;
            }
        }
        #endregion Update Project Settings

        #region Update Document Settings
        /// <summary>
        /// Returns true without renaming when a subcategory named newName already exists, which
        /// covers an unchanged name. Otherwise it renames the original subcategory if found, and
        /// returns false when neither name exists.
        /// </summary>
        private bool UpdateLinestyleNameInDocument(string newName, string originalName)
        {
            Document doc = RevitDocument.CurrentDocument;

            if (LineCommands.GetLineStyleSubCategory(newName, doc) != null)
            {
                return true;
            }
            else if (LineCommands.GetLineStyleSubCategory(originalName, doc) != null)
            {
                if (LineCommands.UpdateLineCategoryName(originalName, newName, doc))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when the named subcategory is missing or when LineCommands reports the
        /// colour update failed.
        /// </summary>
        private bool UpdateLinestyleColorInDocument(string name, Color color)
        {
            Document doc = RevitDocument.CurrentDocument;

            if (LineCommands.GetLineStyleSubCategory(name, doc) != null)
            {
                if (LineCommands.UpdateLineCategoryColor(name, color, doc))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when the named subcategory is missing or when LineCommands reports the
        /// weight update failed.
        /// </summary>
        private bool UpdateLineweightInDocument(string name, int lineWeight, GraphicsStyleType type)
        {
            Document doc = RevitDocument.CurrentDocument;

            if (LineCommands.GetLineStyleSubCategory(name, doc) != null)
            {
                if (LineCommands.UpdateLineCategoryWeight(name, lineWeight, type, doc))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion Update Document Settings

        #region Update Default Settings
        /// <summary>
        /// Writes only through the static default setters. It changes neither the document nor
        /// RevitProjectSettings.Instance, and does nothing while settings are disabled.
        /// </summary>
        public void UpdateDefaultSettings()
        {
            if (SettingsEnabled)
            {
                UpdateDefaultLineStylePrefixSetting();
                UpdateDefaultCenterLinestyleNameSetting();
                UpdateDefaultEndLinestyleNameSetting();
                UpdateDefaultCenterLineColorSetting();
                UpdateDefaultEndLineColorSetting();
                UpdateDefaultCenterLineweightSetting();
                UpdateDefaultEndLineweightSetting();
            }
        }

        private void UpdateDefaultLineStylePrefixSetting()
        {
            RevitProjectSettings.SetDefaultLineStylePrefix(StylePrefix);
        }

        /// <summary>
        /// The default name setter receives only the descriptor, without the prefix.
        /// </summary>
        private void UpdateDefaultCenterLinestyleNameSetting()
        {
            RevitProjectSettings.SetDefaultLineStyleCenterName(CenterStyleDescriptor);
        }

        private void UpdateDefaultEndLinestyleNameSetting()
        {
            RevitProjectSettings.SetDefaultLineStyleEndName(EndStyleDescriptor);
        }

        /// <summary>
        /// The colour string is converted back to a Revit Color before being saved as the default.
        /// </summary>
        private void UpdateDefaultCenterLineColorSetting()
        {
            Color center = Converters.ConvertStringToRevitColor(CenterLineColor);
            RevitProjectSettings.SetDefaultLineStyleCenterColor(center);
        }

        private void UpdateDefaultEndLineColorSetting()
        {
            Color end = Converters.ConvertStringToRevitColor(EndLineColor);
            RevitProjectSettings.SetDefaultLineStyleEndColor(end);
        }

        /// <summary>
        /// Saves the integer weight of the selected list entry as the default.
        /// </summary>
        private void UpdateDefaultCenterLineweightSetting()
        {
            int weight = SelectedCenterLineWeight.LineWeight;
            RevitProjectSettings.SetDefaultCenterLineStyleWeight(weight);
        }

        private void UpdateDefaultEndLineweightSetting()
        {
            int weight = SelectedEndLineWeight.LineWeight;
            RevitProjectSettings.SetDefaultEndLineStyleWeight(weight);
        }
        #endregion Update Default Settings
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Both subcategories are created from the stored settings, not from the values edited in
        /// the panel. PopulateProperties then re-enables the panel and rereads everything from the
        /// document.
        /// </summary>
        private void ResetLineStyles()
        {
            Document doc = RevitDocument.CurrentDocument;

            LineCommands.CreateLineCategory(RevitProjectSettings.Instance.LineStyleCenterName,
                RevitProjectSettings.Instance.LineStyleCenterColor,
                RevitProjectSettings.Instance.CenterLineStyleWeight,
                RevitProjectSettings.Instance.LineStyleType,
                doc);

            LineCommands.CreateLineCategory(RevitProjectSettings.Instance.LineStyleEndName,
                RevitProjectSettings.Instance.LineStyleEndColor,
                RevitProjectSettings.Instance.EndLineStyleWeight,
                RevitProjectSettings.Instance.LineStyleType,
                doc);

            PopulateProperties();
        }

        /// <summary>
        /// Goes through Instance, so when no instance exists one is created, and PopulateProperties
        /// runs twice: once in the constructor and once here.
        /// </summary>
        internal static void Refresh()
        {
            Instance.PopulateProperties();
        }



        /// <summary>
        /// The next Instance read creates a new object. Handlers attached to ResetLinestyleClicked
        /// stay on the discarded instance.
        /// </summary>
        internal static void CloseSettings()
        {
            _instance = null;
        }
        #endregion Private Methods
    }
}
