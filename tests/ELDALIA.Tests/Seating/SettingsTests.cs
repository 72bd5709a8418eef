using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Settings.Json;
using Xunit;

namespace ELDALIA.Tests.Seating
{
    public class SettingsTests : IDisposable
    {
        public SettingsTests() { TempSettings.Reset(); }

        // The file and defaults these tests change are shared by the run: put them back.
        public void Dispose() { TempSettings.Reset(); }

        // The job: settings.json is made with the defaults when missing, and a change made
        // through the settings classes is read back from the file.
        [Fact]
        public void MissingFileIsMadeAndAChangeReadsBack()
        {
            string path = JsonSettingsManager.SettingsFilePath;
            Assert.StartsWith(TempSettings.Folder, path);
            File.Delete(path);

            JsonSettingsManager.Load();
            Assert.Contains("\"DefaultSortOrder\": \"LargeCenter\"", File.ReadAllText(path));

            UserSettings.SetDefaultSortOrder(SortOrder.SmallToLarge);
            ProjectSettings.SetDefaultPlanAreaNameSeparator('_');
            JsonSettingsManager.Load();

            Assert.Equal(SortOrder.SmallToLarge, UserSettings.Instance.DefaultSortOrder);
            Assert.Equal('_', ProjectSettings.Instance.PlanAreaNameSeparator);
        }

        [Theory]
        [InlineData("{\"UserDefaults\":{\"DefaultSortOrder\":\"SmallToLarge\"}}", SortOrder.SmallToLarge)]
        [InlineData("{ broken", SortOrder.LargeCenter)]
        [InlineData("null", SortOrder.LargeCenter)]
        public void FileIsReadByNameAndAnUnreadableOneGivesDefaults(string json, SortOrder order)
        {
            File.WriteAllText(JsonSettingsManager.SettingsFilePath, json);

            JsonSettingsManager.Load();

            Assert.Equal(order, UserSettings.Instance.DefaultSortOrder);
            Assert.Equal(3, SystemSettings.PlanRound);
        }
    }
}
