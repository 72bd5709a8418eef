/*
 * Checks row labels from the project's default scheme and from schemes built directly, including
 * exclusions typed as text. Both the constructor and Dispose reset the saved settings, because one
 * test saves default exclusions and a scheme type that the default-scheme reads in the other tests
 * would pick up.
 */
using ELDALIA.PerformanceSeating.Seating;
using Xunit;

namespace ELDALIA.Tests.Seating
{
    public class RowLabelTests : IDisposable
    {
        public RowLabelTests() { TempSettings.Reset(); }

        public void Dispose() { TempSettings.Reset(); }

        // The job: the row list offered for a project, from its default scheme (traditional letters
        // without I and O, 72 rows).
        [Fact]
        public void ProjectRowListSkipsTheExcludedLetters()
        {
            IList<string> labels = RowIdentifier.PopulateRowIdentifiers().Select(r => r.Description).ToList();

            Assert.Equal(72, labels.Count);
            Assert.Equal("A,B,C,D,E,F,G,H,J,K,L,M,N,P,Q,R,S,T,U,V,W,X,Y,Z", string.Join(",", labels.Take(24)));
            Assert.Equal(new[] { "AA", "BB" }, labels.Skip(24).Take(2));
            Assert.Equal("ZZZ", labels[71]);
        }

        [Theory]
        [InlineData(RowIdentifierSchemeType.TraditionalLetters, 0, "A")]
        [InlineData(RowIdentifierSchemeType.SequentialLetters, 24, "Z")]
        [InlineData(RowIdentifierSchemeType.SequentialLetters, 25, "AA")]
        [InlineData(RowIdentifierSchemeType.SequentialLetters, 48, "AZ")]
        [InlineData(RowIdentifierSchemeType.Numbers, 49, "49")]
        public void SchemesDoubleLettersTheirOwnWay(RowIdentifierSchemeType type, int row, string expected)
        {
            Assert.Equal(expected, new RowIdentifierScheme(new[] { 'I', 'O' }, type).GetRowValue(row));
        }

        // Excluded letters typed as text go through the saved defaults into the project's scheme.
        [Fact]
        public void TypedExclusionsReachTheProjectScheme()
        {
            // The lower-case "q, i" is parsed and saved, and the read below expects "Q, I": upper
            // case, order kept.
            ProjectSettings.SetDefaultRowIdentifierExcludedCharacters(RowIdentifierScheme.ConvertStringToCharArray("q, i"));
            ProjectSettings.SetDefaultRowIdentifierSchemeType(RowIdentifierSchemeType.SequentialLetters);

            RowIdentifierScheme scheme = RowIdentifierScheme.GetDefaultRowIdentifierScheme();

            Assert.Equal("Q, I", RowIdentifierScheme.ConvertCharArrayToString(scheme.ExcludedCharacters));
            Assert.Equal("R", scheme.GetRowValue(16));
            Assert.Equal("AA", scheme.GetRowValue(25));
        }

        // Entries are one letter each, split by commas.
        [Fact]
        public void LongerEntriesAreRefused()
        {
            // "OX" is two letters, so the whole entry is refused with null rather than partly
            // parsed.
            Assert.Null(RowIdentifierScheme.ConvertStringToCharArray("I, OX"));
        }
    }
}
