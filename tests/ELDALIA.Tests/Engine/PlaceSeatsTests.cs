using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Engine
{
    /// <summary>
    /// Place Seats clicked as the host clicks it, with the pane's pages made as MainPage makes
    /// them, on the engine model with its focus point at (0, 30) and its settings saved: the
    /// seat location page starts at row A, with the centre rows' sequential numbers from 101.
    /// </summary>
    public class PlaceSeatsTests
    {
        private readonly Document _doc;
        private readonly SeatTypePropertiesPageViewModel _seatTypes;

        public PlaceSeatsTests()
        {
            AddInSession.Start();
            new SeatPropertiesPageViewModel();
            _seatTypes = new SeatTypePropertiesPageViewModel();
            _doc = EngineRows.Open();
            RevitDocuments.Change(_doc, () => MainSettingsWindowViewModel.Instance.OkCommand.Execute(null));
            MainPageViewModel.Refresh(true);
            SeatPropertiesPageViewModel.CurrentViewModel.SelectedSeatFamily = SeatPropertiesPageViewModel.CurrentViewModel.SeatFamilyItems.First(f => f.FamilyName == "PB_Fixed_Seat");
        }

        [Fact]
        public void EachSelectedRowGetsSeatsOfTheCheckedTypesAlongItsLineWithTheRowAndSeatNumbersOfThePages()
        {
            Check("Seat 18in", "Seat 20in");
            ModelCurve near = EngineRows.PlaceReference(_doc, new XYZ(-5, 20, 0), new XYZ(5, 20, 0));
            ModelCurve far = EngineRows.PlaceReference(_doc, new XYZ(-6, 15, 0), new XYZ(6, 15, 0));
            AddInSession.UiDoc.Selection.SetElementIds(new List<ElementId> { far.Id, near.Id });

            Assert.Equal(Result.Succeeded, AddInSession.Click(new PlaceSeatsCommand()));

            var rows = SeatFamilyElement.GetSeatFamilyElementsFromDocument(_doc).GroupBy(seat => seat.RowReference.UniqueId).ToDictionary(row => row.Key, row => row.ToList());
            Assert.Equal(new[] { "A", "B" }, new[] { near, far }.Select(line => RowReference.GetRowReference(_doc, line.UniqueId).RowIdentifier.Description));
            foreach (ModelCurve line in new[] { near, far })
            {
                var seats = rows[line.UniqueId];
                Assert.True(seats.Count > 4);
                XYZ start = line.GeometryCurve.GetEndPoint(0), end = line.GeometryCurve.GetEndPoint(1);
                Assert.All(seats.Select(seat => ((LocationPoint)seat.FamilyInstance.Location).Point), point => Assert.True(Math.Abs(point.Y - start.Y) < 1e-6 && point.X > start.X && point.X < end.X));
                Assert.All(seats, seat => Assert.Contains(seat.FamilyInstance.Symbol.Name, new[] { "Seat 18in", "Seat 20in" }));
                Assert.Equal(Enumerable.Range(101, seats.Count).Select(number => number.ToString()), seats.Select(seat => seat.SeatNumber.Description).OrderBy(number => number));
                Assert.All(seats, seat => Assert.Equal(seat.SeatNumber.Description, seat.FamilyInstance.get_Parameter(RevitSystemSettings.SeatNumberGuid).AsString()));
                Assert.All(seats, seat => Assert.Equal(seat.RowReference.RowIdentifier.Description, seat.FamilyInstance.get_Parameter(RevitSystemSettings.RowIdentifierGuid).AsString()));
            }
        }

        [Fact]
        public void ACancelledPickOrNoCheckedSeatTypeChangesNothing()
        {
            ModelCurve line = EngineRows.PlaceReference(_doc, new XYZ(-5, 20, 0), new XYZ(5, 20, 0));
            int elements = new FilteredElementCollector(_doc).OfClass(typeof(Element)).Count();
            Check("Seat 18in");
            Assert.Equal(Result.Cancelled, AddInSession.Click(new PlaceSeatsCommand()));

            Check();
            AddInSession.UiDoc.Selection.SetElementIds(new List<ElementId> { line.Id });
            string logFile = SupportFileSettings.GetLogFilePath();
            int logged = File.ReadAllText(logFile).Length;
            Assert.Equal(Result.Failed, AddInSession.Click(new PlaceSeatsCommand()));
            Assert.Contains("No Valid Seat Types", File.ReadAllText(logFile).Substring(logged));

            Assert.Equal(elements, new FilteredElementCollector(_doc).OfClass(typeof(Element)).Count());
            Assert.Null(RowReference.GetRowReference(_doc, line.UniqueId)?.RowIdentifier);
        }

        /// <summary>Checks those seat types on the seat types page, and only those.</summary>
        private void Check(params string[] types)
        {
            foreach (SeatFamilyTypeData type in _seatTypes.SeatTypeItems)
            {
                type.IsSelected = types.Contains(type.TypeName);
            }
        }
    }
}
