using System.Collections.ObjectModel;
using System.Linq;
using ELDALIA.MVVMToolkit.BaseClass;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PerformanceSeating.Seating;

namespace ELDALIA.PerformanceSeating.Revit.core;

/// <summary>
///     Represents a row number sub control view model.
/// </summary>
public class RowNumberSubControlViewModel : BaseViewModel
{
    /// <summary>
    ///     The instance.
    /// </summary>
    private static RowNumberSubControlViewModel _instance;

    /// <summary>
    ///     The row identifier schemes.
    /// </summary>
    private ObservableCollection<RowIdentifierScheme> _rowIdentifierSchemes;

    /// <summary>
    ///     The selected row identifier scheme.
    /// </summary>
    private RowIdentifierScheme _selectedRowIdentifierScheme;

    /// <summary>
    ///     The excluded values enabled.
    /// </summary>
    private bool _excludedValuesEnabled;

    /// <summary>
    ///     The first run.
    /// </summary>
    private bool _firstRun = true;

    /// <summary>
    ///     Initializes a new instance of the <see cref="RowNumberSubControlViewModel" /> class.
    /// </summary>
    private RowNumberSubControlViewModel()
    {
        // Populate properties
        PopulateProperties();

        // Set initialized flag
        Initialized = true;

        // Cleared only after population, so the setters run during construction without refreshing
        // the layout preview.
        _firstRun = false;
    }

    /// <summary>
    ///     Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static RowNumberSubControlViewModel Instance
    {
        get
        {
            // Created on first access; once CloseSettings clears the field, the next access
            // creates a new instance.
            if (_instance == null)
            {
                _instance = new RowNumberSubControlViewModel();
            }

            return _instance;
        }
    }

    /// <summary>
    ///     Gets a value indicating whether this instance is initialized.
    /// </summary>
    /// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
    public static bool Initialized { get; private set; }

    /// <summary>
    ///     Gets or sets the row identifier schemes.
    /// </summary>
    /// <value>The row identifier schemes.</value>
    public ObservableCollection<RowIdentifierScheme> RowIdentifierSchemes
    {
        get => _rowIdentifierSchemes;
        set
        {
            _rowIdentifierSchemes = value;
            OnPropertyChanged(nameof(RowIdentifierSchemes));
        }
    }

    /// <summary>
    ///     Gets or sets the selected row identifier scheme.
    /// </summary>
    /// <value>The selected row identifier scheme.</value>
    public RowIdentifierScheme SelectedRowIdentifierScheme
    {
        get => _selectedRowIdentifierScheme;
        set
        {
            _selectedRowIdentifierScheme = value;
            // A null selection is stored, but the values derived from it are not repopulated and
            // no change is raised.
            if (value == null)
            {
                return;
            }

            // Update excluded values
            PopulateExcludedValues();

            // Update maximum rows
            PopulateMaximumRows();
            // Excluded values and maximum rows are refilled first so the preview uses the new
            // scheme's values.
            UpdateLayoutExample();

            // Update properties
            OnPropertyChanged("SelectedRowIdentifierScheme");
            // These two properties derive from the selected scheme, so they are raised along with
            // it.
            OnPropertyChanged("ExcludedValues");
            OnPropertyChanged("RowSchemeDescription");
        }
    }

    /// <summary>
    ///     Gets or sets the excluded values.
    /// </summary>
    /// <value>The excluded values.</value>
    public string ExcludedValues
    {
        get => RowIdentifierScheme.ConvertCharArrayToString(SelectedRowIdentifierScheme.ExcludedCharacters);
        set
        {
            // The stored characters change only if validation passes. A rejected entry leaves the
            // previous characters in place.
            if (SelectedRowIdentifierScheme.ExcludedCharacters != null)
            {
                ValidateExcludedValues(value, SelectedRowIdentifierScheme.ExcludedCharacters.ToString());
            }

            // Raised even after a rejected entry, so bindings re-read the getter and show the
            // stored characters again.
            OnPropertyChanged(nameof(ExcludedValues));
            UpdateLayoutExample();
        }
    }

    /// <summary>
    ///     Gets or sets a value indicating whether [excluded values enabled].
    /// </summary>
    /// <value><c>true</c> if [excluded values enabled]; otherwise, <c>false</c>.</value>
    public bool ExcludedValuesEnabled
    {
        get => _excludedValuesEnabled;
        set
        {
            _excludedValuesEnabled = value;
            OnPropertyChanged("ExcludedValuesEnabled");
        }
    }

    /// <summary>
    ///     Gets or sets the maximum rows.
    /// </summary>
    /// <value>The maximum rows.</value>
    public string MaximumRows
    {
        get => SelectedRowIdentifierScheme.MaximumRowsAvailable.ToString();
        set
        {
            ValidateMaximumRows(value, SelectedRowIdentifierScheme.MaximumRowsAvailable.ToString());
            OnPropertyChanged(nameof(MaximumRows));
            UpdateLayoutExample();
        }
    }

    /// <summary>
    ///     Gets the row scheme description.
    /// </summary>
    /// <value>The row scheme description.</value>
    public string RowSchemeDescription => SelectedRowIdentifierScheme.LongDescription;

    /// <summary>
    ///     Gets the maximum rows value.
    /// </summary>
    /// <value>The maximum rows value.</value>
    public int MaximumRowsValue
    {
        get => GetMaximumRowsValue(MaximumRows);
    }

    /// <summary>
    ///     Populates the properties.
    /// </summary>
    private void PopulateProperties()
    {
        // Populate properties
        PopulateRowScheme();
        // Both calls read SelectedRowIdentifierScheme, so they must follow PopulateRowScheme. They
        // repeat what its setter already did when a matching scheme was found.
        PopulateExcludedValues();
        PopulateMaximumRows();
    }

    /// <summary>
    ///     Populates the row scheme.
    /// </summary>
    private void PopulateRowScheme()
    {
        // Populate row schemes
        RowIdentifierSchemes = RowIdentifierScheme.Populate();

        // Set selected row scheme to current setting
        SelectedRowIdentifierScheme =
            RowIdentifierSchemes.FirstOrDefault(x => x.SchemeType == ProjectSettings.Instance.RowIdentifierSchemeType);
    }

    /// <summary>
    ///     Populates the excluded values.
    /// </summary>
    private void PopulateExcludedValues()
    {
        // Make sure not a numeric scheme
        if (SelectedRowIdentifierScheme.SchemeType == RowIdentifierSchemeType.Numbers)
        {
            // Number schemes have nothing to exclude, so the box is cleared and disabled.
            ExcludedValues = string.Empty;
            ExcludedValuesEnabled = false;
        }
        else
        {
            ExcludedValues = RowIdentifierScheme.ConvertCharArrayToString(SelectedRowIdentifierScheme.ExcludedCharacters);
            ExcludedValuesEnabled = true;
        }
    }

    /// <summary>
    ///     Populate maximum rows.
    /// </summary>
    private void PopulateMaximumRows()
    {
        // Populate maximum rows
        MaximumRows = ProjectSettings.Instance.MaximumRowsAvailable.ToString();

        // Passing through the MaximumRows setter writes the project value into the newly selected
        // scheme. A scheme switch therefore resets its maximum to the project setting.
        OnPropertyChanged(nameof(MaximumRows));
    }

    /// <summary>
    ///     Gets the maximum rows value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>System.Int32.</returns>
    private int GetMaximumRowsValue(string value)
    {
        // An unparseable string gives 0 instead of throwing.
        return int.TryParse(value, out var maximumRows) ? maximumRows : 0;
    }

    /// <summary>
    ///     Validates the maximum rows.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="previousValue">The previous value.</param>
    private void ValidateMaximumRows(string value, string previousValue)
    {
        if (!TextValidation.ValidateInteger(value, out var maximumRows))
        {
            DialogOk.Show("Value must be an integer", "Error", DialogImage.Error);
            return;
        }

        // Only values of 1 or more are stored. For example, "12" is stored, while "0" or "-3"
        // shows an error and keeps the previous value.
        if (maximumRows < 1)
        {
            DialogOk.Show("Value must be a positive non-zero integer", "Error", DialogImage.Error);
            return;
        }

        SelectedRowIdentifierScheme.MaximumRowsAvailable = maximumRows;
    }

    /// <summary>
    ///     Validates the excluded values.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="originalValue">The original value.</param>
    private void ValidateExcludedValues(string value, string originalValue)
    {
        // Skipped while populating, so reloading the scheme's own characters cannot raise dialogs
        // or write them back.
        if (!Initialized)
        {
            return;
        }

        // Convert string of excluded characters to char array
        var excludedValues = RowIdentifierScheme.ConvertStringToCharArray(value);

        // Null means invalid excluded values
        if (excludedValues == null)
        {
            DialogOk.Show("Excluded values must be in the form of single characters separated by commas", "Error",
                DialogImage.Error);
            return;
        }

        // Validate excluded values with case of row identifier scheme type
        var result = false;
        // Upper and Lower share the letter check, and Numbers always passes. Any other scheme type
        // leaves result false, so nothing is stored.
        switch (SelectedRowIdentifierScheme.SchemeType)
        {
            case RowIdentifierSchemeType.TraditionalLetters:
                result = ValidateExcludedValueLetters(excludedValues);
                break;
            case RowIdentifierSchemeType.SequentialLetters:
                result = ValidateExcludedValueLetters(excludedValues);
                break;
            case RowIdentifierSchemeType.Numbers:
                result = ValidateExcludedValueNumbers(excludedValues);
                break;
        }

        // Update excluded values if validation passed
        if (result)
        {
            SelectedRowIdentifierScheme.ExcludedCharacters = excludedValues;
        }
    }

    /// <summary>
    ///     Validates the excluded value letters.
    /// </summary>
    /// <param name="values">The values.</param>
    /// <returns><c>true</c> if all values are letters, <c>false</c> otherwise.</returns>
    private bool ValidateExcludedValueLetters(char[] values)
    {
        // Stops at the first non-letter and shows one dialog. An empty array passes. char.IsLetter
        // accepts letters of either case, whatever the scheme's case.
        foreach (var value in values)
        {
            // Must be a letter
            if (char.IsLetter(value))
            {
                continue;
            }

            // Not valid excluded value
            DialogOk.Show("Excluded values must be letters separated by commas", "Error", DialogImage.Error);
            return false;
        }

        return true;
    }

    /// <summary>
    ///     Validates the excluded value numbers.
    /// </summary>
    /// <param name="values">The values.</param>
    /// <returns>Always <c>true</c>.</returns>
    private bool ValidateExcludedValueNumbers(char[] values)
    {
        return true;
    }

    /// <summary>
    ///     Verify that settings have changed.
    /// </summary>
    /// <returns></returns>
    public bool VerifySettingsChanged()
    {
        // Evaluation short-circuits, so it stops at the first setting found to differ from the
        // project settings.
        return VerifyRowSchemeChanged() ||
               VerifyExcludedValuesChanged() ||
               VerifyMaximumRowsChanged();
    }

    /// <summary>
    ///     Verifies that the Row Scheme has changed.
    /// </summary>
    /// <returns></returns>
    private bool VerifyRowSchemeChanged()
    {
        return SelectedRowIdentifierScheme.SchemeType != ProjectSettings.Instance.RowIdentifierSchemeType;
    }

    /// <summary>
    ///     Verify the excluded values changed.
    /// </summary>
    /// <returns></returns>
    private bool VerifyExcludedValuesChanged()
    {
        // Both sides go through the same converter, so they compare the same text format rather
        // than the arrays themselves.
        return ExcludedValues !=
               RowIdentifierScheme.ConvertCharArrayToString(ProjectSettings.Instance.RowIdentifierExcludedCharacters);
    }

    /// <summary>
    ///     Verifies the maximum rows settins have changed.
    /// </summary>
    /// <returns></returns>
    private bool VerifyMaximumRowsChanged()
    {
        // A maximum that fails to parse counts as 0 here.
        return MaximumRowsValue != ProjectSettings.Instance.MaximumRowsAvailable;
    }

    /// <summary>
    ///     Updates the settings.
    /// </summary>
    public void UpdateSettings()
    {
        // Row scheme
        UpdateRowSchemeSetting();

        // Excluded values
        UpdateExcludedValuesSetting();

        // Maximum rows
        UpdateMaximumRowsSetting();
    }

    /// <summary>
    ///     Updates the row scheme setting.
    /// </summary>
    private void UpdateRowSchemeSetting()
    {
        // This writes to the current project's settings only. UpdateDefaultSettings writes the
        // defaults separately.
        ProjectSettings.Instance.RowIdentifierSchemeType = SelectedRowIdentifierScheme.SchemeType;
    }

    /// <summary>
    ///     Updates the excluded values setting.
    /// </summary>
    private void UpdateExcludedValuesSetting()
    {
        // Converted back from the displayed text, so it stores what the user sees.
        ProjectSettings.Instance.RowIdentifierExcludedCharacters =
            RowIdentifierScheme.ConvertStringToCharArray(ExcludedValues);
    }

    /// <summary>
    ///     Updates the maximum rows setting.
    /// </summary>
    private void UpdateMaximumRowsSetting()
    {
        ProjectSettings.Instance.MaximumRowsAvailable = MaximumRowsValue;
    }

    /// <summary>
    ///     Updates the default settings.
    /// </summary>
    public void UpdateDefaultSettings()
    {
        // Row scheme
        UpdateDefaultRowSchemeSetting();

        // Excluded values
        UpdateDefaultExcludedValuesSetting();

        // Maximum rows
        UpdateDefaultMaximumRowsSetting();
    }

    /// <summary>
    ///     Updates the default row scheme setting.
    /// </summary>
    private void UpdateDefaultRowSchemeSetting()
    {
        ProjectSettings.SetDefaultRowIdentifierSchemeType(SelectedRowIdentifierScheme.SchemeType);
    }

    /// <summary>
    ///     Update the default excluded values setting.
    /// </summary>
    private void UpdateDefaultExcludedValuesSetting()
    {
        // Convert excluded values to char array
        var chars = RowIdentifierScheme.ConvertStringToCharArray(ExcludedValues);

        ProjectSettings.SetDefaultRowIdentifierExcludedCharacters(chars);
    }

    /// <summary>
    ///     Updates the default maximum rows setting.
    /// </summary>
    private void UpdateDefaultMaximumRowsSetting()
    {
        ProjectSettings.SetDefaultMaximumRowsAvailable(MaximumRowsValue);
    }

    /// <summary>
    ///     Updates the layout example.
    /// </summary>
    private void UpdateLayoutExample()
    {
        // Update the label scheme
        if (_firstRun == false)
        {
            // Skipped during construction and Refresh, so the preview is rebuilt only for later
            // user changes.
            LabelSchemeLayoutSubControlViewModel.Instance.UpdateLayoutData();
        }
    }

    /// <summary>
    ///     Refreshes this instance.
    /// </summary>
    internal static void Refresh()
    {
        // Reset flags
        Initialized = false;
        // During repopulation Initialized is false and _firstRun is true, so the setters neither
        // validate, show dialogs nor refresh the preview; both flags are restored afterwards.
        Instance._firstRun = true;

        // Repopulate
        Instance.PopulateProperties();

        // Reset flags
        Initialized = true;
        Instance._firstRun = false;
    }

    internal static void CloseSettings()
    {
        // The next access to Instance builds a new view model that reads its values from
        // ProjectSettings again.
        _instance = null;
        Initialized = false;
    }
}
