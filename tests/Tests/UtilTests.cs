/*
 * Checks that validation errors turn into text with one line per error in list order, element ids
 * joined by commas, and nothing at all for an empty list. It also checks that cloned log entries
 * keep their own text and id list after the source entry is changed. The logger tests share the
 * "Process state" collection, so xUnit does not run them in parallel with other tests that touch
 * the shared logger.
 */
using DynamoSimulation.Util;
using DynamoSimulation.Util.Logger;
using Xunit;

namespace Tests
{
    public class ValidationTests
    {
        [Fact]
        public void ErrorsBecomeOneLineEachInOrderWithTheirIds()
        {
            var text = new ModelValidatorOutput(
            [
                new ValidationError(ErrorCode.NoSectionOrMaterialInBar, [3, 7, 12]),
                new ValidationError(ErrorCode.NoSupports)
            ]).ToString();

            var lines = text.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.Contains("3,7,12", lines[0]);
            Assert.Equal(DynamoSimulation.Properties.Resources.Error0038, lines[1]);
            Assert.Equal("", new ModelValidatorOutput([]).ToString());
        }
    }

    [Collection("Process state")]
    public class LoggerTests
    {
        [Fact]
        public void ClonedEntriesStayAsLoggedWhenTheOriginalIsReused()
        {
            // The logger is one shared instance that may already hold entries from other tests, so
            // entries are read at offsets from the count taken before logging.
            var start = Logger.Instance.Logs.Count;
            var log = new Log(Log.LogType.Error, Log.LogCategory.Sync, Log.LogElementType.Bar, "", null, "");
            log.ElementIds.Add(4);
            log.Text += "first";
            Logger.Instance.AddLog(log.Clone() as Log);
            // The original is changed after cloning. If the clone shared the same ElementIds list,
            // the first logged entry would lose its id 4.
            log.ElementIds.Clear();
            log.Text = "second";
            Logger.Instance.AddLog(log.Clone() as Log);

            var first = Logger.Instance.Logs[start];
            Assert.Equal("first", first.Text);
            Assert.Equal([4], first.ElementIds);
            Assert.Equal("second", Logger.Instance.Logs[start + 1].Text);
        }
    }
}
