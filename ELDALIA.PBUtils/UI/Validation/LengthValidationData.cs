/*
 * Keeps a length in decimal feet together with the text shown for it, for an input field in
 * imperial feet-inches or metric millimetres. Setting LengthDisplay formats the typed text through
 * LengthString. Rejected text brings up an error dialog and a fallback value. The formatted text
 * is then parsed back into Length, so the two stay in step. The getter appends the unit mark, an
 * inch mark or " mm", which the stored text leaves out.
 */
using System;

using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PBUtils;
using ELDALIA.PBUtils.Converters;
using ELDALIA.PBUtils.Enumerators;
using ELDALIA.PBUtils.Strings;

namespace PBUtils.UI.Validation
{
    public class LengthValidationData : BaseModelData
    {
        /// <summary>
        /// The text shown at construction, read through the getter so it includes the unit mark.
        /// </summary>
        private readonly string _defaultLength;
        /// <summary>
        /// The imperial display rounds to 1/16 inch; LengthString accepts this because it is above
        /// its 1/32 default.
        /// </summary>
        private const double _roundValue = .0625;

        private double _length;

        public double Length {
            get => _length;
            private set {
                _length = value;
            }
        }

        private string _lengthDisplay;

        public string LengthDisplay {
            get {
                return _lengthDisplay + ShowUnitText();
            }
            set {
                _lengthDisplay = FormatLengthDisplay(value);
                _length = ParseLength(_lengthDisplay);
            }
        }

        private UnitSystem DisplayUnits { get; set; }

        public LengthValidationData(double originalLength, UnitSystem units)
        {
            DisplayUnits = units;
            Length = originalLength;
            // Runs before _defaultLength is set, so an invalid starting value falls back to 0.
            // Metric shows the decimal feet as millimetres.
            LengthDisplay = FormatLengthDisplay(DisplayUnits == UnitSystem.Metric ? (Length * 304.8).ToString() : Length.ToString());
            // For metric this ends in " mm", but the metric path falls back to "0" and never reads
            // it.
            _defaultLength = LengthDisplay;
        }

        private double ParseLength(string display)
        {
            // Empty text gives 0, as does a unit system other than the two handled.
            if (display == "") return 0;
            double result = 0;
            switch (DisplayUnits)
            {
                case UnitSystem.Metric:
                    // Metric display text holds millimetres, which are converted here to decimal
                    // feet.
                    result = DimStringConvert.MillimeterStrToDecFeet(display);
                    break;
                case UnitSystem.Imperial:
                    result = DimStringConvert.ImperialStrToDecFeet(display);
                    break;
            }
            return result;
        }

        private string FormatLengthDisplay(string input)
        {
            string result = "";
            switch (DisplayUnits)
            {
                case UnitSystem.Metric:
                    result = LengthDisplayMetric(input);
                    break;
                case UnitSystem.Imperial:
                    result = LengthDisplayImperial(input);
                    break;
            }
            return result;
        }

        private string LengthDisplayImperial(string input)
        {
            // A round value of 0 keeps LengthString's 1/32 default for this check; only the later
            // Result call rounds to 1/16.
            LengthString ls = new LengthString(input, LengthFormat.FeetInches, 0);
            if (!ls.ConfirmFormat())
            {
                DialogOk.Show("Value must be 0 or a positive value in #'-#\" format", "Error", DialogImage.Error);
                // Falls back to the value shown at construction, with the inch mark stripped
                // because the getter adds it back, or to 0 during construction.
                return (_defaultLength ?? "0").TrimEnd('"');
            }
            // A bare number such as "3.5" is given a feet mark here, so it is read as feet, not
            // inches.
            input = NumberToFeet(input);
            string result = new LengthString(input, LengthFormat.FeetInches,_roundValue).Result();
            // Strips a trailing inch mark so the getter does not double it; an inch mark anywhere
            // else is kept.
            int possibleEnd = result.IndexOf(@"""");
            if (possibleEnd == result.Length - 1)
            {
                result = result.Substring(0, possibleEnd);
            }
            return result;
        }

        private string LengthDisplayMetric(string input)
        {
            LengthString ls = new LengthString(input, LengthFormat.Millimeters, 0);
            if (!ls.ConfirmFormat())
            {
                DialogOk.Show("Value must be 0 or a positive value in decimal millimeters", "Error", DialogImage.Error);
                // A rejected metric value falls back to "0", not to the starting value.
                return "0";
            }
            // The metric text is the filter's output, with no rounding applied here.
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

        //Treats the value as feet if it has no unit mark
        private string NumberToFeet(string value)
        {
            // e.g. "5" becomes "5'", while "5\"" and "5'6" stay as they are.
            if ((value.LastIndexOf('"') == -1) && (value.LastIndexOf('\'') == -1))
            {
                value += "'";
            }
            return value;
        }
    }
}
