using System;
using System.IO;
using Xunit;

/// <summary>
/// The rules of the run timer, through the host's timed run (host/keys/timer.keys) with times.txt
/// already holding a best and a previous time: a better time replaces the best, a worse one keeps
/// it, the previous time is always the run's; A+N+D+Y held in the run keeps it from being saved.
/// </summary>
public class TitleRuleTests
{
    [Theory]
    [InlineData(new[] { "5", "9" }, false, "5")]      // worse than the best: the best stays
    [InlineData(new[] { "10", "10" }, false, null)]   // better: this run is the best
    [InlineData(new[] { "5", "9" }, true, "5")]       // A+N+D+Y: nothing is written
    public void ARunsTimeReplacesTheBestOnlyWhenBetterAndIsNotSavedAfterANDY(string[] kept, bool andy, string best)
    {
        string data = Path.Combine(Path.GetTempPath(), "timer-rules-" + Guid.NewGuid().ToString("N"));
        string keys = Path.Combine(data, "run.keys");
        try
        {
            Directory.CreateDirectory(data);
            File.WriteAllLines(Path.Combine(data, "times.txt"), kept);
            File.WriteAllText(keys, "1 Return\n60\n" + (andy ? "10 A+N+D+Y\n" : "") + "380 RightArrow\n40\n2 Z\n100\n");
            var lines = HostRunner.RunIn(data, Host.Title.Run, keys);

            string[] times = File.ReadAllLines(Path.Combine(data, "times.txt"));
            if (andy)
            {
                Assert.Equal(kept, times);
                Assert.DoesNotContain(lines, l => l.StartsWith("Log: You got time"));
            }
            else
            {
                string time = lines.Find(l => l.StartsWith("Log: You got time ")).Substring(18);
                Assert.Equal(new[] { best ?? time, time }, times);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }
}
