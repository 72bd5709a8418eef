/*
 * Checks the JSON pattern library behind LinePatternManager and the way LinePatternUtility turns
 * pattern data into document elements and back. Each test instance gets its own temporary folder,
 * made in the constructor and deleted with its contents in Dispose, so a library file written by
 * one test never reaches another. The library tests expect a new file to hold only "Solid", a
 * store to leave a ".bak1" copy, a reset to go back to "Solid", and a broken or foreign JSON file
 * to fail validation. The document tests make every element inside a transaction through Change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.LineStyles;
using ELDALIA.PBRevitUtils.LineStyles.Data;
using Xunit;
using static ELDALIA.Tests.RevitDocuments;

namespace ELDALIA.Tests
{
    public class LinePatternTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "linepatterns-" + Guid.NewGuid());

        public LinePatternTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Returns a new object on each call, so tests never share one instance; the dot segment
        /// has length 0 and each space follows a drawn segment.
        /// </summary>
        private static LinePatternData DashDot() => new LinePatternData
        {
            Name = "Dash Dot",
            Segments = new List<LineSegmentData>
            {
                new LineSegmentData { TypeId = (int)LinePatternSegmentType.Dash, Length = 0.02 },
                new LineSegmentData { TypeId = (int)LinePatternSegmentType.Space, Length = 0.01 },
                new LineSegmentData { TypeId = (int)LinePatternSegmentType.Dot, Length = 0 },
                new LineSegmentData { TypeId = (int)LinePatternSegmentType.Space, Length = 0.01 }
            }
        };

        [Fact]
        public async Task TheLibraryIsCreatedAddedToResetAndReadBack()
        {
            string file = Path.Combine(_folder, "LinePatterns.json");
            // The file does not exist yet, and the test expects a valid library holding only the
            // default "Solid" straight after Initialize.
            LinePatternManager manager = LinePatternManager.Initialize(file);
            Assert.True(await manager.Validate());
            Assert.Equal("Solid", (await manager.ReturnDefaultPatternAsync()).Name);

            LinePatternData dashDot = DashDot();
            await manager.StoreLinePatternsAsync(new List<ILinePatternData> { dashDot });
            Assert.True(File.Exists(file + ".bak1"));

            // A second manager reads the file afresh, which proves the stored pattern reached disk
            // in order after "Solid".
            LinePatternManager reread = LinePatternManager.Initialize(file);
            Assert.Equal(new[] { "Solid", "Dash Dot" }, reread.Elements.Select(pattern => pattern.Name));
            ILinePatternData found = await reread.RetrievePatternFromStorageAsync(dashDot.LongId);
            Assert.Equal(new[] { 0.02, 0.01, 0, 0.01 }, found.Segments.Select(segment => segment.Length));

            // The reset is checked both in the manager's own Elements and in a fresh read of the
            // file.
            await manager.ResetLinePatternStorageAsync();
            Assert.Equal(new[] { "Solid" }, manager.Elements.Select(pattern => pattern.Name));
            Assert.Equal(new[] { "Solid" }, LinePatternManager.Initialize(file).Elements.Select(pattern => pattern.Name));
        }

        [Fact]
        public async Task ALibraryWhoseFileWasBrokenIsResetToSolid()
        {
            string file = Path.Combine(_folder, "LinePatterns.json");
            LinePatternManager manager = LinePatternManager.Initialize(file);
            // The file is broken after the manager was made, so the manager can still reset it
            // even though a new read no longer validates.
            File.WriteAllText(file, "{\"Elements\":[");
            Assert.False(await LinePatternManager.Initialize(file).Validate());

            await manager.ResetLinePatternStorageAsync();
            Assert.Equal(new[] { "Solid" }, manager.Elements.Select(pattern => pattern.Name));
            Assert.True(await LinePatternManager.Initialize(file).Validate());
        }

        [Fact]
        public async Task AJsonFileThatIsNoPatternLibraryIsNotTakenForOne()
        {
            string file = Path.Combine(_folder, "Settings.json");
            File.WriteAllText(file, "{\"View3DName\":\"Seating\"}");

            Assert.False(await LinePatternManager.Initialize(file).Validate());
            // Validation must leave a foreign JSON file exactly as it was.
            Assert.Equal("{\"View3DName\":\"Seating\"}", File.ReadAllText(file));
        }

        [Fact]
        public void APatternBecomesAnElementOfTheFamilyAndIsReadBack()
        {
            // A family document, unlike the project documents from Project, and the read below
            // expects exactly one pattern in it.
            var doc = new Document(new Application(), "Seat Number Tag", isFamilyDocument: true);
            LinePatternData dashDot = DashDot();

            ElementId id = Change(doc, () => LinePatternUtility.CreateLinePattern(doc, dashDot));

            ILinePatternData read = LinePatternUtility.RetrievePatternDataFromDocument(doc).Single();
            Assert.Equal("Dash Dot", read.Name);
            // The data read back carries the integer value of the id that creation returned.
            Assert.Equal(id.IntegerValue, read.ElementId);
            Assert.Equal(dashDot.Segments.Select(segment => (segment.TypeId, segment.Length)),
                         read.Segments.Select(segment => (segment.TypeId, segment.Length)));
            Assert.Equal(id, LinePatternUtility.RetrievePatternElementFromDocument(doc, dashDot));
        }

        [Fact]
        public void PatternsAreFoundByNameAndTheDefaultIsSolid()
        {
            Document doc = Project();
            Change(doc, () => LinePatternUtility.CreateLinePattern(doc, DashDot()));

            // A name not in the document gives null, while "Solid" with Guid.Empty resolves to the
            // built-in solid pattern id.
            Assert.Null(LinePatternUtility.RetrievePatternElementFromDocument(doc, new LinePatternData { Name = "Hidden" }));
            Assert.Equal(LinePatternElement.GetSolidPatternId(),
                         LinePatternUtility.RetrievePatternElementFromDocument(doc, new LinePatternData(Guid.Empty) { Name = "Solid" }));
            // In this project document the data read returns null, unlike the family case above.
            Assert.Null(LinePatternUtility.RetrievePatternDataFromDocument(doc));
        }
    }
}
