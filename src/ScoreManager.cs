using System;

/// <summary>
/// Entry point of the leaderboard back end.
/// </summary>
public static class ScoreManager
{
    public static string GetLeaderboardID()
    {
        throw new NotImplementedException("Leaderboards and replays");
    }

    public static string GetPlayerName(string extraData)
    {
        throw new NotImplementedException("Leaderboards and replays");
    }

    public static string GetDelimitedString(string extraData, int index)
    {
        throw new NotImplementedException("Leaderboards and replays");
    }

    public static string GetVersionString(string extraData)
    {
        throw new NotImplementedException("Leaderboards and replays");
    }

    public static void LoadOwnScore(int tableId, Action<LeaderboardEntry> callback)
    {
        throw new NotImplementedException("Leaderboards and replays");
    }

    public static void LoadScoresAbove(int tableId, int score, int count, Action<LeaderboardEntry[]> callback)
    {
        throw new NotImplementedException("Leaderboards and replays");
    }

    public static void LoadScoresBelow(int tableId, int score, int count, Action<LeaderboardEntry[]> callback)
    {
        throw new NotImplementedException("Leaderboards and replays");
    }

    public static void GetRank(int tableId, int score, Action<int> callback)
    {
        throw new NotImplementedException("Leaderboards and replays");
    }

    public static void SaveScore(int tableId, bool hundredPercent, SceneNode node)
    {
        throw new NotImplementedException("Leaderboards and replays");
    }
}
