using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Parameters;
using Xunit;
using static ELDALIA.Tests.RevitDocuments;

namespace ELDALIA.Tests
{
    public class SharedParameterTests : IDisposable
    {
        private static readonly Guid SeatWidth = new Guid("6f1c2a0e-3b7d-4c55-9a1e-2d8f4b6c9e01");
        private static readonly Guid LinesetNumber = new Guid("0b9e4d37-81c2-4f6a-b5d0-7e3a1c2f8d44");

        private readonly string _file = Path.Combine(Path.GetTempPath(), "shared-" + Guid.NewGuid() + ".txt");
        private readonly SharedParameterRetriever _retriever = new SharedParameterRetriever();

        public SharedParameterTests()
        {
            File.WriteAllLines(_file, new[]
            {
                "# This is a Revit shared parameter file.",
                "*META\tVERSION\tMINVERSION",
                "META\t2\t1",
                "*GROUP\tID\tNAME",
                "GROUP\t1\tSeating",
                "GROUP\t2\tRigging",
                "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE",
                $"PARAM\t{SeatWidth}\tSeat Width\tLENGTH\t\t1\t1\t\t1\t0",
                $"PARAM\t{LinesetNumber}\tLineset Number\tINTEGER\t\t2\t1\t\t1\t0"
            });
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        private Document Family(string sharedParametersFile) =>
            new Document(new Application { SharedParametersFilename = sharedParametersFile }, "Seat", isFamilyDocument: true);

        [Fact]
        public void AParameterOfTheFileIsAddedToTheFamily()
        {
            Document family = Family(_file);
            Assert.Equal(new[] { "Seat Width", "Lineset Number" }, _retriever.RetrieveDefinitionsFromFile(family).Select(definition => definition.Name));

            SharedParameter seatWidth = _retriever.RetrieveParametersFromFile(family).Single(parameter => parameter.Guid == SeatWidth);
            seatWidth.ParameterGroup = "group:dimensions";
            FamilyParameter added = Change(family, () => _retriever.LoadParameter(family, seatWidth));
            Assert.True(added.IsShared);
            Assert.Equal(SeatWidth, added.GUID);

            SharedParameter inFamily = _retriever.RetrieveParametersFromFamilyDocument(family).Single();
            Assert.Equal(("Seat Width", SeatWidth, "group:dimensions", false),
                         (inFamily.Name, inFamily.Guid, inFamily.ParameterGroup, inFamily.IsInstance));
        }

        [Theory]
        [InlineData("no group", true, null)]
        [InlineData("not in the file", true, "group:data")]
        [InlineData("project document", false, "group:data")]
        public void AParameterThatCannotBeAddedGivesNull(string reason, bool isFamily, string group)
        {
            var doc = new Document(new Application { SharedParametersFilename = _file }, "Seat", isFamily);
            SharedParameter parameter = _retriever.RetrieveParametersFromFile(Family(_file)).First();
            parameter.ParameterGroup = group;
            if (reason == "not in the file")
            {
                parameter.Definition.Guid = Guid.NewGuid();
            }

            Assert.Null(Change(doc, () => _retriever.LoadParameter(doc, parameter)));
            Assert.Empty(_retriever.RetrieveParametersFromFamilyDocument(doc) ?? Enumerable.Empty<SharedParameter>());
        }
    }
}
