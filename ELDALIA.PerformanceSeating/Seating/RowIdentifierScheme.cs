/*
 * Turns a row number into a row label under one of three schemes: repeated letters (A..Z, AA, BB),
 * spreadsheet-style letter sequences (A..Z, AA, AB), or plain numbers. Both letter schemes build
 * their alphabet on each call from A–Z minus ExcludedCharacters, so the alphabet length n sets
 * where the labels wrap around. Populate builds the three choices for selection, and
 * GetDefaultRowIdentifierScheme builds the one named in project settings. Two static helpers
 * convert the excluded-character list to and from comma-separated text.
 */
using ELDALIA.PBUtils;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using ELDALIA.PerformanceSeating.Seating;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class RowIdentifierScheme : BaseModelData
    {
        #region Properties
        private string _description;
        private string _longDescription;
        /// <summary>
        /// Fixed at construction; GetRowValue switches on it, and a value it does not list yields
        /// an empty label.
        /// </summary>
        public RowIdentifierSchemeType SchemeType { get; private set; }
        /// <summary>
        /// Used only by the letter schemes; Populate leaves it null for the Numbers scheme, which
        /// never reads it.
        /// </summary>
        public char[] ExcludedCharacters { get; set; }

        public string Description { get => _description; set { _description = value; OnPropertyChanged(nameof(Description)); } }
        public string LongDescription { get => _longDescription; set { _longDescription = value; OnPropertyChanged(nameof(LongDescription)); } }
        public int MaximumRowsAvailable { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every property unset; Populate fills them through object initializers, which can
        /// set SchemeType because they run inside this class.
        /// </summary>
        public RowIdentifierScheme() { }
        /// <summary>
        /// Sets no Description or LongDescription, so schemes made here carry no text for display.
        /// </summary>
        public RowIdentifierScheme(char[] excludedCharacters, RowIdentifierSchemeType schemeType)
        {
            SchemeType = schemeType;
            ExcludedCharacters = excludedCharacters;
            MaximumRowsAvailable = ProjectSettings.Instance.MaximumRowsAvailable;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Each call returns new objects that read the current project settings, so later settings
        /// changes do not reach lists already built.
        /// </summary>
        public static ObservableCollection<RowIdentifierScheme> Populate()
        {
            return new ObservableCollection<RowIdentifierScheme>
            {
                new RowIdentifierScheme // traditional letters
                {
                    SchemeType = RowIdentifierSchemeType.TraditionalLetters,
                    Description = "Traditional Letters",
                    MaximumRowsAvailable = ProjectSettings.Instance.MaximumRowsAvailable,
                    ExcludedCharacters = ProjectSettings.Instance.RowIdentifierExcludedCharacters,
                    LongDescription = "Rows are identified beginning with the letter 'A' and continue to 'Z' " +
                    "skipping excluded letters.  After Z, rows will continue at 'AA', then 'BB', and so on " +
                    "repeating the next letter, but skipping excluded identifiers (for instance, 'II'.  " +
                    "Following 'ZZ', rows will continue at 'AAA', then 'BBB'"
                },
                new RowIdentifierScheme // sequential letters
                {
                    SchemeType = RowIdentifierSchemeType.SequentialLetters,
                    Description = "Sequential Letters",
                    MaximumRowsAvailable = ProjectSettings.Instance.MaximumRowsAvailable,
                    ExcludedCharacters = ProjectSettings.Instance.RowIdentifierExcludedCharacters,
                    LongDescription = "Rows are identified beginning with the letter 'A' and continue to 'Z' " +
                    "skipping excluded letters.  After Z, rows will continue at 'AA', then 'AB', then 'AC' " +
                    "and so on. repeating the next letter, but skipping excluded identifiers (for instance, " +
                    "'II'.  Following 'AZ', rows will continue at 'BA', then 'BB' and 'BC' and so on."
                },
                new RowIdentifierScheme // numbers
                {
                    SchemeType = RowIdentifierSchemeType.Numbers,
                    MaximumRowsAvailable = ProjectSettings.Instance.MaximumRowsAvailable,
                    Description = "Numbers",
                    LongDescription = "Rows are identified with numbers, beginning at '1' and continuing " +
                    "sequentially.  Excluded identifiers are not allowed in numerical row identifiers.  However, " +
                    "row numbers may be skipped manually when placing rows by selecting the next desired starting " +
                    "row."
                }
            };
        }
        public static RowIdentifierScheme GetDefaultRowIdentifierScheme()
        {
            return new RowIdentifierScheme(ProjectSettings.Instance.RowIdentifierExcludedCharacters, 
                                             ProjectSettings.Instance.RowIdentifierSchemeType);
        }
        #endregion

        #region Methods
        /// <summary>
        /// rowId is expected to start at 1; the letter schemes map anything below 1 to "A", while
        /// Numbers prints it as is, e.g. 0 gives "0".
        /// </summary>
        public string GetRowValue(int rowId)
        {
            string desc = ""; // default value for description
            switch (SchemeType)
            {
                case RowIdentifierSchemeType.TraditionalLetters: // format A, B ... Z, AA, BB ... skipping excluded characters
                    desc = ReturnTraditionalLettersRow(rowId);
                    break;
                case RowIdentifierSchemeType.SequentialLetters: // format A, B ... Z, AA, AB ... AZ, BA, BB ... skipping excluded characters
                    desc = ReturnSequentialLettersRow(rowId);
                    break;
                case RowIdentifierSchemeType.Numbers: // format 1, 2, 3 ...
                    desc = ReturnNumberRow(rowId);
                    break;
            }
            return desc;
        }
        

        private string ReturnTraditionalLettersRow(int i)
        {
            if (i < 1) { return "A"; }
            string rowIdChars = GetRowIdentifierString(ExcludedCharacters); // alphabet excluding excluded characters
            string temp = "";
            // slotDepth is how many times the letter repeats, and slotIndex is which letter: with
            // all 26 letters, row 27 gives depth ceil(27/26)=2 and index 1, so "AA"; row 26 gives
            // depth 1 and index 0.
            int slotDepth = (int)(Math.Ceiling((double)i / rowIdChars.Length));
            int slotIndex = i % rowIdChars.Length;
            // A remainder of 0 means the last letter of a pass, so row 26 gives index 26 and the
            // label "Z".
            if (slotIndex == 0) { slotIndex = rowIdChars.Length; }
           
            for (int c = 1; c <= slotDepth; c++)
            {
                char addChar = rowIdChars[slotIndex - 1];
                temp += addChar.ToString();
            }
            return temp;
        }
        /// <summary>
        /// Works as bijective base-n numbering, with the letters as digits 1..n and no zero digit,
        /// built from right to left.
        /// </summary>
        private string ReturnSequentialLettersRow(int i)
        {
            if (i < 1) { return "A"; }
            string rowIdChars = GetRowIdentifierString(ExcludedCharacters); // alphabet excluding excluded characters
            int mod;
            StringBuilder result = new StringBuilder();
            do
            {
                mod = i % rowIdChars.Length;
                // Subtracting 1 before dividing removes the zero digit: row 27 gives mod 1 ("A")
                // and then i=1, another "A", so "AA"; row 52 gives mod 0 ("Z") and i=51/26=1, so
                // "AZ"; row 53 gives "BA".
                i = (i - 1) / rowIdChars.Length;
                result.Insert(0, GetCharacter(mod, rowIdChars));
            } while (i > 0);
            return result.ToString();
        }

        private char GetCharacter(int i, string rowIdChars)
        {
            // Remainder 0 stands for the n-th letter, which matches the subtraction in the caller.
            if (i == 0) { return rowIdChars[rowIdChars.Length - 1]; }
            else { return rowIdChars[i - 1]; }
        }

        private string ReturnNumberRow(int i)
        {
            return i.ToString();
        }
        private static string GetRowIdentifierString(char[] excludedCharacters)
        {
            string rowIdChars = ""; // empty string
            for (char c = 'A'; c <= 'Z'; c++) // cycle through letters A to Z
            {
                // The comparison is case sensitive, so only upper-case entries exclude letters;
                // ConvertStringToCharArray upper-cases letters, which matches this comparison.
                if (Array.IndexOf(excludedCharacters, c) == -1) // check if current letter is allowed
                {
                    rowIdChars += c; // add letter to rowIdString - used to find row letter
                }
            }
            return rowIdChars;
        }
        /// <summary>
        /// Parses text such as "i, o" into ['I','O']: spaces are removed everywhere, the rest is
        /// split on commas, and empty entries from doubled commas are dropped.
        /// </summary>
        public static char[] ConvertStringToCharArray(string values)
        {
            values = values.Replace(" ", String.Empty);
            string[] splitString = values.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            char[] charArray = new char[splitString.Length];
            for (int i = 0; i < splitString.Length; i++)
            {
                // Each entry must be exactly one character; a longer entry such as "ab" makes the
                // whole result null rather than a partial array. Non-letters are kept as typed.
                if (char.TryParse(splitString[i], out char result))
                {
                    if (char.IsLetter(result))
                    {
                        result = char.ToUpper(result);
                    }
                    charArray[i] = result;
                    continue;
                }
                else { return null; }
            }
            return charArray;
        }
        /// <summary>
        /// Turns the array back into display text: ['I','O'] gives "I, O", and null gives an empty
        /// string.
        /// </summary>
        public static string ConvertCharArrayToString(char[] values)
        {
            if (values != null)
            {
                string temp = "";
                foreach (char c in values) { temp += c.ToString() + ", "; }
                // Trims the trailing separator that the loop leaves after the last character.
                return temp.TrimEnd(' ').TrimEnd(',');
            }
            return string.Empty;
        }
        #endregion
    }
}
