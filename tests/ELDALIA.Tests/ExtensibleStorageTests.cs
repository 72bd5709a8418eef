/*
 * Checks that a per-owner entity store writes to its own DataStorage element and reads it back. It
 * also checks that the store refuses writes outside a transaction or on an element the owner does
 * not hold, and that migration moves data from an unowned element to the owner's. Every test
 * starts from a fresh project from Project. Writes go through Change, so they run inside a
 * committed transaction, while reads and expected refusals run outside it. All tests share the one
 * lazily built settings schema. WriteUnowned sets up the unowned case that the legacy and
 * migration tests start from.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ELDALIA.PBRevitUtils.Exceptions;
using ELDALIA.PBRevitUtils.ExtensibleStorage;
using Xunit;
using static ELDALIA.Tests.RevitDocuments;

namespace ELDALIA.Tests
{
    public class ExtensibleStorageTests
    {
        /// <summary>
        /// The explicit values 1 and 2 are what the int "Side" field holds, and the round-trip test
        /// expects Side.Right back as the enum.
        /// </summary>
        public enum Side { Left = 1, Right = 2 }

        // Registered once for the session, as an add-in registers its settings schema.
        private static readonly Lazy<Schema> SettingsSchema = new Lazy<Schema>(() => NewSchema(
            "VenueName", typeof(string), "Separator", typeof(string), "ExcludedCharacters", typeof(string), "Side", typeof(int)));

        /// <summary>
        /// The second argument is the element's name: the round-trip test expects "Performance
        /// Seating" on the owned element, while the one-argument Rigging owner is only told apart
        /// by its data.
        /// </summary>
        private static readonly PBStorageOwner Seating = new PBStorageOwner("Seating", "Performance Seating");

        /// <summary>
        /// The first read of Value builds the schema, whichever test runs first, and every later
        /// read gets that same schema.
        /// </summary>
        private static Schema Settings => SettingsSchema.Value;

        /// <summary>
        /// Takes alternating name and type arguments, so eight arguments give four fields; an odd
        /// count throws at fields[i + 1]. Each call uses a new GUID, so an extra schema such as the
        /// unused one later never matches data already in a document.
        /// </summary>
        private static Schema NewSchema(params object[] fields)
        {
            var schema = new RevitSchema(Guid.NewGuid(), "TestSettings");
            for (int i = 0; i < fields.Length; i += 2)
            {
                schema.RegisterSimpleField((string)fields[i], (Type)fields[i + 1], "Test field");
            }

            // All fields are registered before Create, and Schema is read only after it.
            schema.Create();
            return schema.Schema;
        }

        /// <summary>
        /// Gives the element no owner, which is what makes a store opened on it a legacy location;
        /// it only sets VenueName and must be called inside a transaction.
        /// </summary>
        private static DataStorage WriteUnowned(Document doc, string venueName)
        {
            var dataStorage = DataStorage.Create(doc);
            // Built on the settings schema's GUID so that opening a store for Settings finds this
            // entity.
            var entity = new Entity(Settings.GUID);
            entity.Set(Settings.GetField("VenueName"), venueName);
            dataStorage.SetEntity(entity);
            return dataStorage;
        }

        [Fact]
        public void OwnerStoreIsCreatedWrittenAndReadBack()
        {
            Document doc = Project();
            Change(doc, () =>
            {
                PBEntityStore created = PBEntityStore.Open(doc, Seating, Settings, createIfMissing: true);
                created.UpdateField("VenueName", "Main Hall");
                // Separator and ExcludedCharacters are string fields and Side is an int field, yet
                // the reads below expect a char, a char array and the enum back from them.
                created.UpdateField("Separator", '-');
                created.UpdateField("ExcludedCharacters", new[] { 'I', 'O' });
                created.UpdateField("Side", Side.Right);
            });

            // Opened without createIfMissing and outside any transaction, since it only reads.
            PBEntityStore store = PBEntityStore.Open(doc, Seating, Settings);
            Assert.False(store.IsLegacyLocation);
            Assert.Equal(PBEntityStoreLocator.FindOwned(doc, Seating).Id, store.Element.Id);
            Assert.Equal("Performance Seating", store.Element.Name);
            Assert.Equal("Main Hall", store.GetField<string>("VenueName"));
            Assert.Equal('-', store.GetField<char>("Separator"));
            Assert.Equal(new[] { 'I', 'O' }, store.GetField<char[]>("ExcludedCharacters"));
            Assert.Equal(Side.Right, store.GetField<Side>("Side"));
        }

        [Fact]
        public void EachOwnerWritesItsOwnElement()
        {
            Document doc = Project();
            var rigging = new PBStorageOwner("Rigging");
            Change(doc, () =>
            {
                PBEntityStore.Open(doc, Seating, Settings, createIfMissing: true).UpdateField("VenueName", "Seating hall");
                PBEntityStore.Open(doc, rigging, Settings, createIfMissing: true).UpdateField("VenueName", "Rigging hall");
            });

            // A fresh project holds exactly the two elements written here, one for each owner.
            Assert.Equal(2, PBEntityStoreLocator.All(doc).Count);
            Assert.Equal("Seating hall", PBEntityStore.Open(doc, Seating, Settings).GetField<string>("VenueName"));
            Assert.Equal("Rigging hall", PBEntityStore.Open(doc, rigging, Settings).GetField<string>("VenueName"));
        }

        [Fact]
        public void AFieldMissingFromTheSchemaIsReported()
        {
            Document doc = Project();
            // Change hands back the store, so the reads and refusals below use the same object
            // after the commit.
            PBEntityStore store = Change(doc, () =>
            {
                PBEntityStore created = PBEntityStore.Open(doc, Seating, Settings, createIfMissing: true);
                created.UpdateField("VenueName", "Main Hall");
                return created;
            });

            Assert.Throws<RevitSchemaFieldNotFoundException>(() => store.GetField<string>("Balcony"));
            Assert.False(store.TryGetField("Balcony", out string _));
            // The failing writes run inside a transaction, so the error comes from the unknown
            // field and not from the transaction check.
            Change(doc, () =>
            {
                Assert.Throws<RevitSchemaFieldNotFoundException>(() => store.UpdateField("Balcony", "Upper"));
                Assert.False(store.TryUpdateField("Balcony", "Upper", out string reason));
                Assert.Contains("Balcony", reason);
            });
        }

        [Fact]
        public void WritingOutsideATransactionIsRefused()
        {
            Document doc = Project();
            // Even creating the element counts as a write and is refused outside a transaction.
            Assert.Throws<RevitStorageTransactionException>(() => PBEntityStore.Open(doc, Seating, Settings, createIfMissing: true));

            PBEntityStore store = Change(doc, () => PBEntityStore.Open(doc, Seating, Settings, createIfMissing: true));
            Assert.Throws<RevitStorageTransactionException>(() => store.UpdateField("VenueName", "Main Hall"));
            // The store was created without any field written, and the refused write leaves it
            // without an entity.
            Assert.False(store.HasEntity);
        }

        [Fact]
        public void AStoreOnAnUnownedElementIsReadButNotWritten()
        {
            Document doc = Project();
            Change(doc, () => WriteUnowned(doc, "Old hall"));

            PBEntityStore store = PBEntityStore.Open(doc, Seating, Settings);
            Assert.True(store.IsLegacyLocation);
            Assert.Equal("Old hall", store.GetField<string>("VenueName"));
            Change(doc, () =>
            {
                // Reading the legacy element works, but any write through it is refused, and the
                // Try form's reason contains "does not own".
                Assert.Throws<RevitStorageWriteException>(() => store.UpdateField("VenueName", "New hall"));
                Assert.False(store.TryUpdateField("VenueName", "New hall", out string reason));
                Assert.Contains("does not own", reason);
            });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MigrationMovesAnUnownedStoreToTheOwner(bool removeSourceEntities)
        {
            Document doc = Project();
            DataStorage legacy = Change(doc, () => WriteUnowned(doc, "Old hall"));

            MigrationReport report = Change(doc, () => PBStorageMigration.Migrate(doc, Seating, new[] { Settings }, removeSourceEntities));
            Assert.True(report.Ran);
            Assert.Equal(new[] { Settings }, report.Moved);
            Assert.Equal(removeSourceEntities ? 0 : 1, report.LegacyResidue.Count);
            // The old element keeps a valid entity only when source entities are not removed,
            // matching the residue count of 1 or 0.
            Assert.Equal(!removeSourceEntities, legacy.GetEntity(Settings).IsValid());

            PBEntityStore store = PBEntityStore.Open(doc, Seating, Settings);
            Assert.False(store.IsLegacyLocation);
            Assert.Equal(report.OwnedElement.Id, store.Element.Id);
            Assert.Equal("Old hall", store.GetField<string>("VenueName"));

            // A second run finds the data on the owner's element already and moves nothing.
            Assert.Empty(Change(doc, () => PBStorageMigration.Migrate(doc, Seating, new[] { Settings })).Moved);
        }

        [Fact]
        public void MigrationReportsSchemasFoundTwiceOrNowhere()
        {
            Document doc = Project();
            Change(doc, () =>
            {
                // Two unowned elements both carry the settings schema, so migration cannot pick
                // one source and reports it as ambiguous.
                WriteUnowned(doc, "First hall");
                WriteUnowned(doc, "Second hall");
            });
            // Made outside any transaction and never written, so no element carries it and
            // migration reports it as not found.
            Schema unused = NewSchema("Balcony", typeof(string));

            MigrationReport report = Change(doc, () => PBStorageMigration.Migrate(doc, Seating, new[] { Settings, unused }));
            Assert.Equal(new[] { Settings }, report.Ambiguous);
            Assert.Equal(new[] { unused }, report.NotFound);
            // Even with the ambiguity reported, opening the store reads the first element written.
            Assert.Equal("First hall", PBEntityStore.Open(doc, Seating, Settings).GetField<string>("VenueName"));
        }
    }
}
