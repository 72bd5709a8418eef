/*
 * Holds a floor distance both as decimal feet and as display text in the chosen unit system, and
 * keeps the two in step. Setting DistanceDisplay first normalizes the text through the metric or
 * imperial formatter, then parses that normalized text back to feet, so Distance only changes
 * through the display text or GetDefault. Invalid input shows an error dialog and returns a
 * replacement value rather than throwing. The display text is stored without its unit mark, and
 * the getter appends it.
 */
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PBUtils;
using ELDALIA.PBUtils.Converters;
using ELDALIA.PBUtils.Strings;
using System;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class FloorDistanceData : BaseModelData
    {
        #region Properties
        private double _distance;
        private string _distanceDisplay;
        public double Distance { get => _distance; private set => _distance = value; }
        public string DistanceDisplay
        {
            get
            {
                // The stored text carries no unit mark, so the getter appends " mm" or an inch
                // mark to it.
                return _distanceDisplay + ShowUnitText();
            }
            set
            {
                // Order matters: the text is normalized first and Distance is parsed from that
                // normalized text, not from the raw input, so both values describe the same
                // rounded length.
                _distanceDisplay = SetDistanceDisplay(value);
                _distance = SetDistance(_distanceDisplay);
            }
        }

        /// <summary>
        /// Must be set before DistanceDisplay is assigned, since formatting and parsing both switch
        /// on it; any value other than Metric or Imperial yields empty text and a distance of 0.
        /// </summary>
        private UnitSystem DisplayUnits { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Private, so instances come only from GetDefault, which sets DisplayUnits before any
        /// display text.
        /// </summary>
        private FloorDistanceData() { }
        #endregion

        #region Utility Functions
        public static FloorDistanceData GetDefault(UnitSystem units)
        {
            FloorDistanceData fdd = new FloorDistanceData
            {
                Distance = UserSettings.Instance.MaxFloorDistance,
                DisplayUnits = units
            };
            string units_val;
            switch (units)
            {
                case UnitSystem.Metric:
                    // Settings hold feet, and 304.8 mm per foot gives the metric text, e.g. 10 ft
                    // becomes 3048.
                    units_val = (fdd.Distance * 304.8).ToString();
                    break;
                case UnitSystem.Imperial:
                default:
                    units_val = fdd.Distance.ToString();
                    break;
            }
            // Assigning through the setter formats the text again and re-derives Distance from it,
            // so a metric value ends up back in feet.
            fdd.DistanceDisplay = fdd.SetDistanceDisplay(units_val);
            return fdd;
        }
        #endregion
        #region Private Methods
        private double SetDistance(string d)
        {
            // Empty text maps to 0 without calling the converters.
            if (d == "") { return 0; }
            double result = 0;
            switch (DisplayUnits)
            {
                case UnitSystem.Metric:
                    result = DimStringConvert.MillimeterStrToDecFeet(d);
                    break;
                case UnitSystem.Imperial:
                    result = DimStringConvert.ImperialStrToDecFeet(d);
                    break;
            }
            return result;
        }

        private string SetDistanceDisplay(string input)
        {
            string result = "";
            switch (DisplayUnits)
            {
                case UnitSystem.Metric:
                    result = DistanceDisplayMetric(input);
                    break;
                case UnitSystem.Imperial:
                    result = DistanceDisplayImperial(input);
                    break;
            }
            return result;
        }

        private string DistanceDisplayImperial(string input)
        {
            LengthString ls = new LengthString(input, LengthFormat.FeetInches, 0);
            // On bad input the fallback comes from a fresh default object; its display text ends
            // in an inch mark, which is trimmed so the getter does not add a second one.
            if (!ls.ConfirmFormat()) { DialogOk.Show("Value must be 0 or a positive value in #'-#\" format", "Error", DialogImage.Parallel); return GetDefault(DisplayUnits).DistanceDisplay.TrimEnd('"'); }
            // treat a value without unit identifiers as feet

            input = NumberToFeet(input);
            // Bare numbers have just been given a foot mark, so "12" is read as 12 feet; the text
            // is then rebuilt with 0.0625 as the third argument, where the format check above used
            // 0.
            ls = new LengthString(input, LengthFormat.FeetInches, 0.0625);
            string newVal = ls.Result();
            int endIndex = newVal.IndexOf("\"");
            // The inch mark is cut only when the first one found is the last character; the getter
            // restores it.
            if (endIndex == newVal.Length - 1) { newVal = newVal.Substring(0, endIndex); }
            return newVal;
        }

        private string DistanceDisplayMetric(string input)
        {
            LengthString ls = new LengthString(input, LengthFormat.Millimeters, 0);
            if (!ls.ConfirmFormat()) { DialogOk.Show("Value must be 0 or a positive value in decimal millimeters", "Error", DialogImage.Parallel); return "0"; }

            // Text that does not parse as a plain number passes to the formatter unchanged.
            if (double.TryParse(input, out double result))
            {
                // Rounding to six places first clears binary noise such as 12.2499999999, so the
                // tenth-of-a-millimetre rounding sees 12.25 and gives 12.3 (away from zero); the
                // "0.#" format then turns 12.0 into "12".
                result = Math.Round(result, 6);
                result = Math.Round(result * 10, MidpointRounding.AwayFromZero) / 10;
                input = result.ToString("0.#");
            }
            ls = new LengthString(input, LengthFormat.Millimeters, 0);
            return ls.Result();
        }

        private string ShowUnitText()
        {
            string result = "";
            switch (DisplayUnits)
            {
                case UnitSystem.Metric:
                    result = " mm";
                    break;
                case UnitSystem.Imperial:
                    result = "\"";
                    break;
            }
            return result;
        }
        #endregion
        #region Helper Methods

        private string NumberToFeet(string value)
        {
            // Only text with neither a foot nor an inch mark gets a foot mark, e.g. "12" becomes
            // 12', while 6" is left alone.
            if ((value.LastIndexOf('"') == -1) && (value.LastIndexOf('\'') == -1)) { value = value + "'"; }
            return value;
        }
        #endregion
    }
}
