/*
 * Checks the seat number scheme the project uses, how a loaded project's values override the
 * defaults, the manual scheme's starting number, and the shared numbering counter. The constructor
 * resets the saved settings, but the tests still change the one ProjectSettings.Instance. Two
 * tests therefore set project values and then call Initialize(true) before reading a scheme.
 */
using ELDALIA.PerformanceSeating.Seating;
using Xunit;

namespace ELDALIA.Tests.Seating
{
    public class SeatNumberingTests
    {
        public SeatNumberingTests() { TempSettings.Reset(); }

        // The job: a row is numbered with the project's current scheme, odd-sequential-even by
        // default.
        [Fact]
        public void CurrentSchemeComesFromTheProjectDefaults()
        {
            // With reset settings this is the default: odd numbers house right, even house left
            // and sequential 101 onward in the centre.
            SeatNumberScheme scheme = ProjectSettings.Instance.CurrentSeatNumberScheme;

            Assert.Equal(SeatNumberSchemeType.NumericalEvenOdd, scheme.SchemeType);
            Assert.Equal((SeatNumberSequence.Sequential, 101, RowOrientation.HouseLeft), Parts(scheme.CenterScheme));
            Assert.Equal((SeatNumberSequence.Odd, 1, RowOrientation.HouseRight), Parts(scheme.HLScheme));
            Assert.Equal((SeatNumberSequence.Even, 2, RowOrientation.HouseLeft), Parts(scheme.HRScheme));
        }

        // A loaded project's values win; a start number it leaves at 0 falls back to the default.
        [Fact]
        public void ProjectValuesWinAndUnsetStartsFallBack()
        {
            ProjectSettings project = ProjectSettings.Instance;
            project.SeatNumberSchemeType = SeatNumberSchemeType.NumericalSequentialGroups;
            project.SeatStartNumberGroupHL = 501;
            project.SeatStartNumberGroupCenter = 0;
            // Values are set first and Initialize runs after, so the scheme is built from them.
            project.Initialize(true);

            SeatNumberScheme scheme = project.CurrentSeatNumberScheme;

            Assert.Equal(SeatNumberSchemeType.NumericalSequentialGroups, scheme.SchemeType);
            Assert.Equal(501, scheme.HLScheme.StartNumber);
            // The centre start left at 0 is replaced by 201, while the HL start of 501 is kept.
            Assert.Equal(201, scheme.CenterScheme.StartNumber);
        }

        // The seat panel offers the manual scheme's start for the project's manual sequence.
        [Theory]
        [InlineData(SeatNumberSequence.Sequential, 101)]
        [InlineData(SeatNumberSequence.Odd, 1)]
        [InlineData(SeatNumberSequence.Even, 2)]
        public void ManualStartFollowsTheSequence(SeatNumberSequence sequence, int start)
        {
            ProjectSettings project = ProjectSettings.Instance;
            project.SeatNumberManualSequence = sequence;
            project.Initialize(true);

            // Populate gives the list of schemes, and the one with the Manual type is taken from
            // it.
            SeatNumberScheme manual = SeatNumberScheme.Populate(project.SeatNumberSchemeType).Single(x => x.SchemeType == SeatNumberSchemeType.Manual);

            Assert.Equal(start, SeatNumberScheme.GetManualStartingNumber(manual));
        }

        [Theory]
        [InlineData(SeatNumberSequence.Sequential, 101, "101,102,103")]
        [InlineData(SeatNumberSequence.Odd, 1, "1,3,5")]
        public void NumbersStepByTheirSequence(SeatNumberSequence sequence, int start, string expected)
        {
            // The counter is shared, so it is reset before each run; each new number then takes
            // the next value, 101, 102, 103 or, for odd, 1, 3, 5.
            SeatNumber.ResetSeatNumbering(start);

            Assert.Equal(expected, string.Join(",", Enumerable.Range(0, 3).Select(_ => new CountedSeatNumber(sequence).Description)));
        }

        /// <summary>
        /// Packs a scheme's three parts into one tuple so each side is checked in a single assert.
        /// </summary>
        private static (SeatNumberSequence, int, RowOrientation) Parts(SeatNumberSchemeData data) => (data.Sequence, data.StartNumber, data.Orientation);

        /// <summary>
        /// A seat number from the shared counter, as the add-in's RevitSeatNumber makes them.
        /// </summary>
        private class CountedSeatNumber : SeatNumber
        {
            /// <summary>
            /// Adds nothing to SeatNumber; it only passes the sequence to the base constructor.
            /// </summary>
            internal CountedSeatNumber(SeatNumberSequence sequence) : base(sequence) { }
        }
    }
}
