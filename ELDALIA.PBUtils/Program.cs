/*
 * Interactive console testers for the length converters, the length string formats and the
 * progress form. Each tester class does all its work in its constructor: it prompts, reads lines
 * from standard input and, for each line, builds a converter or length object, prints its result
 * and prompts again. The loops end on the literal "exit" or when input ends and ReadLine gives
 * null. The classes share no state, so any one of them can be constructed alone.
 */
using System;
using ELDALIA.PBUtils.Strings;
using ELDALIA.PBUtils.UI;
using ELDALIA.PBUtils.Converters;

namespace ELDALIA.PBUtils
{
    class Program
    {
        /// <summary>
        /// Single-threaded apartment, which the Windows Forms progress form in these testers needs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Only the fraction tester runs; the other tester classes do their work in their
            // constructors and must be constructed here to be used.
            new TestStringConverter();
        }
    }

    /// <summary>
    /// Steps a progress form once per loop pass, up to 1000 times, echoing each count to the
    /// console.
    /// </summary>
    public class ProgressFormTst
    {
        public ProgressFormTst()
        {
            int count = 1000;
            // The count goes both to the form's base constructor and to its Reset, and each
            // Increment steps it by one; the using block disposes the form even when the loop
            // breaks early.
            using (ProgressForm progress = new ProgressForm("Testing","I am progressing", count))
            {
                for (int i = 0; i < count; i++)
                {
                    // Stops early when the form reports an abort, for example after the user
                    // cancels.
                    if(progress.GetAbortFlag())
                    {
                        break;
                    }

                    Console.WriteLine("Incrementing Number: " + i.ToString());
                    progress.Increment();
                }
                // Keeps the console open until Enter is pressed, before the form is disposed.
                Console.ReadLine();
            }
        }
    }

    /// <summary>
    /// Converts typed metric dimension strings to decimal feet.
    /// </summary>
    public class TestDimStringConverter
    {
        public TestDimStringConverter()
        {
            Console.Write("Enter string to convert to decimal feet ([exit] to exit): ");
            string s = Console.ReadLine();
            // Loops until the literal "exit", or until the input stream closes and gives null.
            while (s != null && s != "exit")
            {
                // The conversion runs only when the filter's result is not the literal text
                // "Error"; otherwise the error is printed and that input is skipped.
                if (DimStringConvert.StringMetricFilter(s) != "Error")
                {
                    double feet = DimStringConvert.MillimeterStrToDecFeet(s);
                    Console.WriteLine("Result: {0}", feet.ToString());
                }
                else
                {
                    Console.WriteLine("Result: Error");
                }
                Console.Write("Enter string to convert to decimal feet ([exit] to exit): ");
                s = Console.ReadLine();
            }
        }
    }

    /// <summary>
    /// Reads millimeter values and prints their length in inches.
    /// </summary>
    public class TestImperialConverter
    {
        public TestImperialConverter()
        {
            Console.Write("Enter value in millimeters to convert ([exit] to exit): ");
            string s = Console.ReadLine();
            while (s != null && s != "exit")
            {
                // Text that double.TryParse rejects prints an error and the loop goes on, so bad
                // input never ends the tester.
                if (double.TryParse(s, out double val))
                {
                    // The value goes from metric to imperial through the length types, then is
                    // read out in inches.
                    double inches = new MetricLength(val).ToImperialLength().ToInches();
                    Console.WriteLine("{0} millimeters = {1} inches", val.ToString(), inches.ToString());
                }
                else
                {
                    Console.WriteLine("Result: Error");
                }
                Console.Write("Enter value in inches to convert ([exit] to exit): ");
                s = Console.ReadLine();
            }
        }
    }

    /// <summary>
    /// Checks typed strings against one chosen length format.
    /// </summary>
    public class TestLengthStringFormat
    {
        public TestLengthStringFormat()
        {
            LengthFormat format = LengthFormat.Millimeters;
            Console.Write("Enter Format ([m], [mm], [i], [fi]: ");
            // Both reads happen before the switch, so the first test string is asked for even when
            // the format text is unknown.
            string formatin = Console.ReadLine();
            Console.Write("Enter string to confirm: ([exit] to exit): ");
            string s = Console.ReadLine();
            switch (formatin)
            {
                case "m":
                    format = LengthFormat.Meters;
                    break;
                case "mm":
                    format = LengthFormat.Millimeters;
                    break;
                case "i":
                    format = LengthFormat.Inches;
                    break;
                case "fi":
                    format = LengthFormat.FeetInches;
                    break;
                // A null format ends the tester; any unknown text leaves the millimeter default in
                // place.
                case null:
                    return;
                default:
                    break;
            }
            // The format stays fixed for the whole loop; checking another format needs a new
            // tester.
            while (s != null && s != "exit")
            {
                // The result of ConfirmFormat is printed through its ToString.
                string test = new LengthString(s, format).ConfirmFormat().ToString();
                Console.WriteLine("Result: {0}", test);
                Console.Write("Enter string to confirm: ([exit] to exit): ");
                s = Console.ReadLine();
            }
        }
    }


    public class TestMetricConverter
    {
        public TestMetricConverter()
        {
            Console.Write("Enter value in inches to convert ([exit] to exit): ");
            string s = Console.ReadLine();
            while (s != null && s != "exit")
            {
                if (double.TryParse(s, out double val))
                {
                    // The value goes from imperial to metric through the length types, then is
                    // read out in millimeters.
                    double millimeters = new ImperialLength(val).ToMetricLength().ToMillimeters();
                    Console.WriteLine("{0} inches = {1} millimeters", val.ToString(), millimeters.ToString());
                }
                else
                {
                    Console.WriteLine("Result: Error");
                }
                Console.Write("Enter value in inches to convert ([exit] to exit): ");
                s = Console.ReadLine();
            }
        }
    }

    /// <summary>
    /// Formats typed length strings as feet and inches.
    /// </summary>
    public class TestStringConverter
    {
        public TestStringConverter()
        {
            Console.Write("Enter string to test a fraction ([exit] to exit): ");
            string s = Console.ReadLine();
            while (s != null && s != "exit")
            {
                // Rounds to the nearest eighth of an inch, 0.125.
                LengthString lengthString = new LengthString(s, LengthFormat.FeetInches, .125);
                // The text from Result is printed as it is.
                string feetInches = lengthString.Result();
                Console.WriteLine("Result: {0}", feetInches);
                Console.Write("Enter value in inches to convert ([exit] to exit): ");
                s = Console.ReadLine();
            }
        }
    }
}
