using System;
using UnityEngine;

/// <summary>
/// Entry point of the leaderboard back end.
/// </summary>
public static class ScoreManager
{
    // Separates the fields of a score's extra data (player name, replay, version); the replay text
    // uses newlines, ':', ',' and '|', so none of those can.
    private const string Delimiter = "~";

    private static readonly ILeaderboardController controller = new GameJoltController();

    /// <summary>
    /// A stable id for this install: the guest name its scores are kept under.
    /// </summary>
    public static string GetLeaderboardID()
    {
        if (!PlayerPrefs.HasKey("LeaderboardID"))
        {
            PlayerPrefs.SetString("LeaderboardID", Guid.NewGuid().ToString("N"));
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString("LeaderboardID");
    }

    public static string GetPlayerName(string extraData)
    {
        return GetDelimitedString(extraData, 0);
    }

    /// <summary>
    /// A field of the extra data: 0 the player's name, 1 the replay, 2 the version.
    /// </summary>
    public static string GetDelimitedString(string extraData, int index)
    {
        return extraData.Split(new string[] { Delimiter }, StringSplitOptions.None)[index];
    }

    public static string GetVersionString(string extraData)
    {
        return GetDelimitedString(extraData, 2);
    }

    public static void LoadTop10(int tableId, Action<LeaderboardEntry[]> callback)
    {
        controller.LoadTop10(tableId, callback);
    }

    public static void LoadOwnScore(int tableId, Action<LeaderboardEntry> callback)
    {
        controller.LoadOwnScore(tableId, callback);
    }

    public static void LoadScoresAbove(int tableId, int score, int count, Action<LeaderboardEntry[]> callback)
    {
        controller.LoadScoresAbove(tableId, score, count, callback);
    }

    public static void LoadScoresBelow(int tableId, int score, int count, Action<LeaderboardEntry[]> callback)
    {
        controller.LoadScoresBelow(tableId, score, count, callback);
    }

    public static void GetRank(int tableId, int score, Action<int> callback)
    {
        controller.GetRank(tableId, score, callback);
    }

    /// <summary>
    /// Submits the finished run to the table: its frames and time text, with the player's name, the
    /// run's input (its replay) and the leaderboard version in the extra data.
    /// </summary>
    public static void SaveScore(int tableId, bool hundredPercent, SceneNode node)
    {
        Player player = MasterController.GetPlayer();
        ReplayData replay = new ReplayData();
        MasterController.GetInput().SetBuffers(ref replay.buttonBuffers, ref replay.axisBuffers);
        string extraData = Environment.UserName + Delimiter + replay.BuffersToString() + Delimiter + VersionNumberDisplay.VersionLeaderboard;
        controller.SaveRecord(tableId, GetLeaderboardID(), player.framesInLevel, Utils.FormatFrameTime(player.framesInLevel), extraData);
    }
}
