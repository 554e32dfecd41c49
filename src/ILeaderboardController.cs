/*
 * Defines a serializable leaderboard row and a callback-based contract for saving scores and
 * loading entries, ranks and score ranges from tables picked by integer id.
 */
using System;

[Serializable]
public struct LeaderboardEntry
{
  public string playerName;
  public int value;
  /// <summary>
  /// Preformatted text for the score, held apart from the integer value.
  /// </summary>
  public string displayValue;
  public int rank;
  public string replay;
  public string version;
}

public interface ILeaderboardController
{   
  void SaveRecord(int tableId, string playerName, int value, string displayValue, string extraData);
    
  /// <summary>
  /// Overload that reports back through a callback taking a bool and a string.
  /// </summary>
  void SaveRecord(int tableId, string playerName, int value, string displayValue, string extraData,
    Action<bool, string> callback);

  void LoadTop10(int tableId, Action<LeaderboardEntry[]> callback);

  void LoadClose5(int tableId, int score, Action<LeaderboardEntry[]> callback);

  void LoadScoresAbove(int tableId, int score, int count, Action<LeaderboardEntry[]> callback);

  void LoadScoresBelow(int tableId, int score, int count, Action<LeaderboardEntry[]> callback);

  void LoadOwnScore(int tableId, Action<LeaderboardEntry> callback);

  void GetRank(int tableId, int score, Action<int> callback);
}
