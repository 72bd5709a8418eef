/*
 * Checks and formats a length string in one of four LengthFormat kinds, using DimStringConvert
 * filters that return the text "Error" for input they reject. ConfirmFormat picks the filter for
 * the format. Result returns "Error" when that check fails and otherwise the filter's output.
 * FeetInches alone does its own work: it turns the string into decimal feet and writes it as feet,
 * whole inches and an inch fraction rounded to _roundValue. The rounding step defaults to 1/32
 * inch and is replaced only by a larger value passed to the constructor.
 */
using System;

using ELDALIA.PBUtils.Converters;

namespace ELDALIA.PBUtils.Strings
{
    public class LengthString
    {
        public string Value { get; set; }

        public LengthFormat ValueFormat { get; set; }

        public LengthString(string value, LengthFormat format, double roundValue = 0)
        {
            // Only a step above 1/32 replaces the default, so 0, as passed for plain format
            // checks, or any smaller step keeps 1/32.
            if (roundValue > .03125)
            {
                _roundValue = roundValue;
            }
            Value = value;
            ValueFormat = format;
        }

        public bool ConfirmFormat()
        {
            bool result = false;
            switch (ValueFormat)
            {
                case LengthFormat.FeetInches:
                    result = ConfirmFeetInchesFormat();
                    break;
                case LengthFormat.Inches:
                    result = ConfirmInchesFormat();
                    break;
                // Meters and Millimeters share the metric filter, so both accept and produce the
                // same text.
                case LengthFormat.Meters:
                    result = ConfirmMetricFormat();
                    break;
                case LengthFormat.Millimeters:
                    result = ConfirmMetricFormat();
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        public string Result()
        {
            if (!ConfirmFormat())
            {
                return "Error";
            }
            string result;
            switch (ValueFormat)
            {
                case LengthFormat.FeetInches:
                    // The FeetInches result is rebuilt from the decimal feet value, not taken from
                    // the filter's output.
                    result = DecimalFeetToFeetInches(Value);
                    break;
                case LengthFormat.Inches:
                    result = DimStringConvert.StringInchesFilter(Value);
                    break;
                case LengthFormat.Meters:
                    result = DimStringConvert.StringMetricFilter(Value);
                    break;
                case LengthFormat.Millimeters:
                    result = DimStringConvert.StringMetricFilter(Value);
                    break;
                default:
                    result = "";
                    break;
            }
            return result;
        }

        private bool ConfirmFeetInchesFormat()
        {
            return DimStringConvert.StringFeetInchesFilter(Value) != "Error";
        }

        private bool ConfirmInchesFormat()
        {
            return DimStringConvert.StringInchesFilter(Value) != "Error";
        }

        private bool ConfirmMetricFormat()
        {
            return DimStringConvert.StringMetricFilter(Value) != "Error";
        }

        private string DecimalFeetToFeetInches(string value)
        {
            double inches = 0;
            double feet = 0;
            double valueAsDouble = DimStringConvert.ImperialStrToDecFeet(value);

            // Under one foot the whole value is a fraction of a foot; e.g. 0.5 gives feet 0 and
            // then 6 inches.
            if (valueAsDouble >= 1)
            {
                feet = Math.Floor(valueAsDouble);
                inches = valueAsDouble - feet;
            }
            else
            {
                inches = valueAsDouble;
            }

            // e.g. 2.3 ft: feet 2, 0.3 ft is 3.6 inches, whole inches 3, fraction 0.6; with a 1/16
            // step, 0.6 / 0.0625 = 9.6 rounds to 10, giving 0.625 before conversion to fraction
            // text.
            inches = inches * 12;
            double wholeInches = Math.Floor(inches);


            double inchesFraction = inches - wholeInches;

            inchesFraction = RoundToNearestDouble(inchesFraction, _roundValue);

            string fractionAsString = FractionConverters.DecimalToFractionString(inchesFraction, 0.001);

            // Any fraction text that contains the digit 0 is dropped, the zero fraction among
            // them.
            if (fractionAsString.IndexOf('0') != -1)
            {
                fractionAsString = "";
            }
            else if (fractionAsString == "1")
            {
                wholeInches++;
                fractionAsString = "";
                if (wholeInches == 12)
                {
                    feet++;
                    wholeInches = 0;
                }
            }
            else
            {
                fractionAsString = " " + fractionAsString;
            }

            // A carry that reaches 12 inches passes on to the feet.
            return feet.ToString() + @"' - " + wholeInches.ToString() + fractionAsString + "\"";
        }

        /// <summary>
        /// Rounding step in inches, 1/32 by default; the constructor can only raise it.
        /// </summary>
        private double _roundValue = .03125;

        private double RoundToNearestDouble(double value, double multiple)
        {
            // Math.Round rounds halfway values to the even multiple; e.g. 3/64 with a 1/32 step is
            // 1.5 steps, rounds to 2 and gives 1/16, while 1/64 is 0.5 steps and rounds to 0.
            return Math.Round((value / multiple)) * multiple;
        }

        private string FormatStringFeetInches(string value)
        {
            //Reject values with more than one decimal point
            DimStringConvert.ImperialStrToDecFeet(value);
            if (value.IndexOf('.') != value.LastIndexOf('.'))
            {
                return "0' - 0\"";
            }

            string result = DimStringConvert.StringFeetInchesFilter(Value);
            if ((result == @"'") || (result == "\""))
            {
                return @"0' - 0""";
            }

            //Check for feet characteristics in the value
            if (result.IndexOf('\'') == -1)
            {
                result = "'" + result;
            }

            //If no feet value precedes the feet mark, add a zero
            if (result.IndexOf('\'') == 0)
            {
                result = "0" + result;
            }

            if (DimStringConvert.CountCharactersInString(result, '\'') > 0)
            {
                result = result.Insert(result.IndexOf('\'') + 1, " - ");
            }

            if (result.LastIndexOf(' ') == result.Length - 1)
            {
                result += "0";
            }

            if (result.LastIndexOf('"') != result.Length - 1)
            {
                result += '"';
            }
            
            return DecimalFeetToFeetInches(result);
        }
    }
}
