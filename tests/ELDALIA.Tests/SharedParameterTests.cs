/*
 * Writes a tab-separated shared parameter file into the test folder and points a new family
 * document's application at it. It then checks SharedParameterRetriever end to end: reading the
 * file, adding one parameter to the family, reading the family back, and pointing at a missing
 * file.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Parameters;
using ELDALIA.Tests.Seating;
using Xunit;

namespace ELDALIA.Tests
{
    /// <summary>PBRevitUtils' shared parameters: the file set on the session, read, and one of its parameters added to a family; with no file, none listed or added.</summary>
    public class SharedParameterTests
    {
        [Fact]
        public void TheFilesParametersAreListedWithTheirGuidsAndOneIsAddedToAFamily()
        {
            // Fresh GUIDs tie each name in the assertion to the GUID written in the file.
            Guid seatWidth = Guid.NewGuid(), linesetNumber = Guid.NewGuid();
            string file = Path.Combine(TempSettings.Folder, "shared-parameters.txt");
            File.WriteAllLines(file, new[]
            {
                "# This is a Revit shared parameter file.",
                "*META\tVERSION\tMINVERSION",
                "META\t2\t1",
                "*GROUP\tID\tNAME",
                "GROUP\t1\tSeating",
                "GROUP\t2\tRigging",
                "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE",
                $"PARAM\t{seatWidth}\tSeat Width\tLENGTH\t\t1\t1\t\t1\t0",
                $"PARAM\t{linesetNumber}\tLineset Number\tINTEGER\t\t2\t1\t\t1\t0"
            });
            // The family document's application takes its shared parameters from the file just
            // written.
            var family = new Document(new Application { SharedParametersFilename = file }, "Seat", isFamilyDocument: true);
            var retriever = new SharedParameterRetriever();

            IList<SharedParameter> parameters = retriever.RetrieveParametersFromFile(family);
            Assert.Equal(new[] { ("Seat Width", seatWidth), ("Lineset Number", linesetNumber) }, parameters.Select(parameter => (parameter.Name, parameter.Guid)));

            // The second parameter, Lineset Number, gets a group string before it is loaded into
            // the family inside a change.
            parameters[1].ParameterGroup = "group:data";
            FamilyParameter added = RevitDocuments.Change(family, () => retriever.LoadParameter(family, parameters[1]));
            Assert.Equal((linesetNumber, true), (added.GUID, added.IsShared));
            // The family then holds exactly one shared parameter, the one just added.
            Assert.Equal(linesetNumber, retriever.RetrieveParametersFromFamilyDocument(family).Single().Guid);

            // The filename now points at a file never written, so listing returns null rather than
            // an empty list, and loading returns null.
            family.Application.SharedParametersFilename = Path.Combine(TempSettings.Folder, "no-shared-parameters.txt");
            Assert.Null(retriever.RetrieveParametersFromFile(family));
            Assert.Null(retriever.LoadParameter(family, parameters[0]));
        }
    }
}
