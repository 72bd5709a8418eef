/*
 * Enumerations naming checkbox and combo options, UI pages, and the possible results of a trial
 * prompt.
 */
namespace ELDALIA.PerformanceSeating.Revit.core;

public enum CheckBoxEnum
{
    Checkbox1,
    Checkbox2,
    Checkbox3,
    Checkbox4
}

public enum Combo1Enum
{
    ComboEnum1,
    ComboEnum2,
    ComboEnum3
}

public enum PageType
{
    SeatProperties,
    Page1,
    Page2,
    Page3,
    Page4
}

public enum TrialPromptOutcome
{
    Continue,
    Aborted,
    NavigateToLicense
}
