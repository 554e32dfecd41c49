/*
 * Tests three pieces on their own: the insert into the local score table, a UnityDict subclass
 * taken through its serialize callbacks, and PortingManager values across host restarts that use
 * different data folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The local score table and the PlayerPrefs strings of the Sandbox's helpers.</summary>
[Collection("Engine")]
public class SandboxRuleTests
{
    [Fact]
    public void HighscoreTableKeepsTheTenBestInDescendingOrder()
    {
        // Five scores into an empty table: 5, 9, 5, 1, 7 give 9, 7, 5, 5, 1, with duplicates kept.
        var table = new List<uint>();
        foreach (uint score in new uint[] { 5, 9, 5, 1, 7 })
            HighscoreController.AttemptToAddScoreToTable(score, table);
        Assert.Equal(new uint[] { 9, 7, 5, 5, 1 }, table);

        foreach (uint score in new uint[] { 3, 8, 2, 6, 4, 10 })
            HighscoreController.AttemptToAddScoreToTable(score, table);
        Assert.Equal(new uint[] { 10, 9, 8, 7, 6, 5, 5, 4, 3, 2 }, table);
        // A full table drops a score below all ten; an equal one goes in and pushes the last out.
        HighscoreController.AttemptToAddScoreToTable(1, table);
        HighscoreController.AttemptToAddScoreToTable(2, table);
        Assert.Equal(new uint[] { 10, 9, 8, 7, 6, 5, 5, 4, 3, 2 }, table);
        // The new 8 goes after the existing 8, and the 2 in last place drops out.
        HighscoreController.AttemptToAddScoreToTable(8, table);
        Assert.Equal(new uint[] { 10, 9, 8, 8, 7, 6, 5, 5, 4, 3 }, table);
    }

    class Names : Fire.Types.UnityDict<string, int>
    {
        /// <summary>
        /// The subclass supplies the dictionary the base type keeps its entries in.
        /// </summary>
        public Names() { dict = new Dictionary<string, int>(); }
    }

    [Fact]
    public void AUnityDictEmptiedAfterASaveSavesItEmpty()
    {
        var names = new Names { ["a"] = 1 };
        names.OnBeforeSerialize();
        names.Remove("a");
        names.OnBeforeSerialize();
        names.OnAfterDeserialize();
        Assert.Empty(names);
    }

    [Fact]
    public void PortingStringsAreKeptAcrossARestartWithTheSameData()
    {
        string data = Path.Combine(Path.GetTempPath(), "porting-" + Guid.NewGuid().ToString("N"));
        // Each start plays the Sandbox for 80 frames on the title keys against the given data
        // folder.
        Func<string, int> start = dir => Host.Program.Main(new[] { Host.Sandbox.Name, HostRunner.Keys("title.keys"), "--frames", "80", "--data", dir });
        try
        {
            Assert.Equal(0, start(data));
            Assert.False(PortingManager.SaveExists("name"));
            PortingManager.SetValue("name", "a bird=1");

            // A run against a different folder does not see the value, so saved strings belong to
            // one data folder.
            Assert.Equal(0, start(data + "-other"));
            Assert.False(PortingManager.SaveExists("name"));

            Assert.Equal(0, start(data));
            Assert.True(PortingManager.SaveExists("name"));
            Assert.Equal("a bird=1", PortingManager.GetValue("name"));
        }
        finally
        {
            // Both folders are checked and deleted even when an assert fails.
            foreach (string dir in new[] { data, data + "-other" })
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
        }
    }
}
