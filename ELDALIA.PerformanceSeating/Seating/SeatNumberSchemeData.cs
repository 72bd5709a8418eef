/*
 * Holds a seat numbering setup (sequence, start number and orientation) and converts between seat
 * ids and their text labels. Labels are plain decimal numbers, and validation checks that the text
 * is an integer that fits the even, odd or sequential rule.
 */
using ELDALIA.PBUtils;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class SeatNumberSchemeData : BaseModelData
    {
        public SeatNumberSequence Sequence { get; set; }
        public int StartNumber { get; set; }
        public RowOrientation Orientation { get; set; }
        public SeatNumberSchemeData(SeatNumberSequence sequence, int startNumber, RowOrientation orientation)
        {
            Sequence = sequence;
            StartNumber = startNumber;
            Orientation = orientation;
        }

        #region Seat Label Logic

        /// <summary>
        /// Uses none of the stored settings; the label is simply the id in decimal.
        /// </summary>
        public string GetSeatNumberDescriptionValue(int seatId)
        {
            return seatId.ToString();
        }

        public int GetSeatNumberIdValue(string description)
        {
            // -1 is returned to mark text that is not an integer.
            if (TextValidation.ValidateInteger(description, out int result))
            {
                return result;
            }
            return -1;
        }

        public static string ValidateDisplayValue(string value, SeatNumberSequence sequence)
        {
            // returns the value if it matches the sequence (even, odd or sequential), otherwise an empty string
            return ValidateNumericalStringValue(value, sequence);
        }

        private static string ValidateNumericalStringValue(string value, SeatNumberSequence sequence)
        {
            if (TextValidation.ValidateInteger(value, out int result))
            {
                // Sequential accepts any integer, while Even and Odd check parity, so "7" under
                // Even gives an empty string, as does any sequence not listed here.
                switch (sequence)
                {
                    case SeatNumberSequence.Sequential: { return value; }
                    case SeatNumberSequence.Even:
                        {
                            if (TextValidation.IsEven(result)) { return value; }
                        }
                        break;
                    case SeatNumberSequence.Odd:
                        {
                            if (!TextValidation.IsEven(result)) { return value; }
                        }
                        break;
                }
            }
            // The original text is what gets returned on success, not text rebuilt from the parsed
            // number.
            return string.Empty;
        }

        #endregion

    }
}
