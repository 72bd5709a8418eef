using ELDALIA.PBUtils.PBLogger;
using ELDALIA.Tests.Seating;
using Xunit;

namespace ELDALIA.Tests
{
    public class FileLoggerTests
    {
        /// <summary>The add-in's thread and the update check's background thread log to one file at once.</summary>
        [Fact]
        public void LinesFromTwoThreadsAtOnceAllReachTheLog()
        {
            string file = Path.Combine(TempSettings.Folder, "two-threads.log");
            var logger = new FileLogger(file);

            Parallel.For(0, 2, thread => Enumerable.Range(0, 500).ToList().ForEach(line => logger.Info($"{thread}:{line}")));

            Assert.Equal(1000, File.ReadAllLines(file).Length);
        }
    }
}
