using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Engine
{
    /// <summary>
    /// Rows of seats as the add-in lays them: engine-model.json holds single seats of 18, 20 and
    /// 22 in and a 40 in pair, each with a 2 in shared standard, and a stage floor at y = 45; the
    /// commands place a blue focus point at (0, 30) and centre row references along y; RevitRow
    /// numbers and places the seats in the row's venue, plan area and row identifier. Seats are
    /// listed from the row's HL end.
    /// </summary>
    internal static class EngineRows
    {
        internal static readonly string ModelFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Engine", "engine-model.json");

        /// <summary>The model with a focus point; no seats yet.</summary>
        internal static Document Open()
        {
            Document doc = AddInSession.Open(ModelFile);
            Assert.Equal(Result.Succeeded, AddInSession.Click(new CreateBlueFocusPointCommand(), new XYZ(0, 30, 0)));
            return doc;
        }

        /// <summary>A row reference line drawn by the Tools panel's command between the two points.</summary>
        internal static ModelCurve PlaceReference(Document doc, XYZ start, XYZ end, bool center = true)
        {
            Assert.Equal(Result.Succeeded, AddInSession.Click(center ? new PlaceReferenceCenterCommand() : new PlaceReferenceEndCommand(), start, end));
            return new FilteredElementCollector(doc).OfClass(typeof(CurveElement)).Cast<ModelCurve>().Last();
        }

        /// <summary>
        /// A row reference of that length in inches centred on x = 0 at y, with seats from its HL end written
        /// as <see cref="Types"/> gives them.
        /// </summary>
        internal static RowReference PlaceRow(Document doc, double y, double inches, string seats)
        {
            ModelCurve curve = PlaceReference(doc, new XYZ(-inches / 24, y, 0), new XYZ(inches / 24, y, 0));
            return RevitDocuments.Change(doc, () =>
            {
                Venue venue = RevitVenue.GetVenuesFromDocument(doc).FirstOrDefault() ?? RevitVenue.CreateNewVenue("Main Hall", 1, doc);
                var row = new RowReference(curve, FocusPoint.GetFocusPointsFromDocument(doc).First());
                row.AddPlanArea(RevitPlanArea.CreateNewPlanArea(venue, doc));
                row.AddRowIdentifier(RevitRowIdentifier.CreateNewRowIdentifier(doc));
                var revitRow = new RevitRow(row, seats.Split(',').Select(seat => Seat(doc, seat)).ToList());
                revitRow.NumberSeats();
                Assert.True(revitRow.PlaceSeats());
                return row;
            });
        }

        /// <summary>A seat of the model: "P" is the pair, "20" the 20 in single.</summary>
        internal static RevitSeat Seat(Document doc, string seat) => seat == "P"
            ? new RevitSeat("PB_Fixed_Pair", "Pair 40in", doc, 0)
            : new RevitSeat("PB_Fixed_Seat", $"Seat {seat}in", doc, 0);

        /// <summary>The seats of the row in the document, from its HL end.</summary>
        internal static IList<FamilyInstance> Seats(Document doc, RowReference row) =>
            SeatFamilyElement.GetSeatFamilyElementsFromDocument(doc)
                .Where(seat => seat.RowReference.UniqueId == row.UniqueId)
                .Select(seat => seat.FamilyInstance)
                .OrderBy(seat => row.HLEndPoint.DistanceTo(((LocationPoint)seat.Location).Point))
                .ToList();

        /// <summary>The row's seat types from its HL end, e.g. "20,22,20" for 20 and 22 in seats and "P" for a pair.</summary>
        internal static string Types(Document doc, RowReference row) =>
            string.Join(",", Seats(doc, row).Select(seat => seat.Symbol.Name.StartsWith("Pair") ? "P" : seat.Symbol.Name.Substring(5, 2)));

        /// <summary>Sets the seat's PB_SeatLock, as the user does in its properties.</summary>
        internal static void Lock(Document doc, FamilyInstance seat) =>
            RevitDocuments.Change(doc, () => Assert.True(seat.GetInstanceParameter(RevitSystemSettings.SeatLockGuid).Set(1)));

        internal static bool IsLocked(FamilyInstance seat) => seat.GetInstanceParameter(RevitSystemSettings.SeatLockGuid).AsInteger() == 1;

        /// <summary>Preselects the seats at those places of the row and reads the row as the validator does.</summary>
        internal static ReplacementRowData Select(Document doc, RowReference row, params int[] places)
        {
            IList<FamilyInstance> seats = Seats(doc, row);
            AddInSession.UiDoc.Selection.SetElementIds(places.Select(place => seats[place].Id).ToList());
            var validator = new SeatReplacementValidator(AddInSession.UiDoc);
            return Assert.Single(validator.BuildRowData(validator.GetSelectedSeats()));
        }

        /// <summary>Deletes the row's seats and places the result's seats in one transaction, as the managers do.</summary>
        internal static bool Place(Document doc, SeatReplacementResult result, ReplacementRowData rowData) =>
            RevitDocuments.Change(doc, () => new SeatReplacementPlacer(doc).PlaceReplacementRow(result, rowData.Seats, RowCalcParameters.FromUserDefaultsForElevation()));

        /// <summary>The manager's result for a row that fits: its own seats, placed again.</summary>
        internal static SeatReplacementResult Respace(ReplacementRowData rowData)
        {
            MethodInfo existing = typeof(UpdateRowManager).GetMethod("BuildSeatListFromExisting", BindingFlags.NonPublic | BindingFlags.Instance);
            var seats = (IList<ReplacementSeatInfo>)existing.Invoke(new UpdateRowManager(AddInSession.UiDoc), [rowData.Seats]);
            return SeatReplacementResult.Succeeded(rowData.RowReference, "A", 0, 0, seats.Count, seats);
        }

        /// <summary>The row's types once a successful result is placed; null for a failed one.</summary>
        internal static string Fit(Document doc, ReplacementRowData rowData, SeatReplacementResult result) =>
            result.Success && Place(doc, result, rowData) ? Types(doc, rowData.RowReference) : null;
    }
}
