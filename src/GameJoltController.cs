/*
 * Adapts the leaderboard interface to the Game Jolt scores API. Each method starts an asynchronous
 * request and hands the results to its callback. ScoresToEntries and ScoreToEntry convert Score
 * objects to LeaderboardEntry values, pulling player name, replay and version out of the extra
 * data through ScoreManager. Several methods return at once on table ID -1 without invoking the
 * callback. LoadOwnScore chains into AddRank, which requests a rank only for a nonzero value.
 */
using UnityEngine;
using System;

public class GameJoltController : ILeaderboardController
{
	/// <summary>
	/// This is static, so every instance shares it. Each SaveRecord call resets it to false, and
	/// only the API reply sets it, so it reads false while a save is pending.
	/// </summary>
	public static bool callBackSuccess;

	public void SaveRecord(int tableId, string playerName, int value, string displayValue, string extraData)
	{
		// Passes a no-op callback so the shared path always has one to invoke.
		SaveRecord(tableId, playerName, value, displayValue, extraData, delegate(bool x, string y){ });
	}

	public void SaveRecord(int tableId, string playerName, int value, string displayValue, string extraData, Action <bool, string> callback)
	{
		callBackSuccess = false;
		
		if (tableId == -1) // Fail if there is no table ID
			return;

		GameJolt.API.Scores.Add(value, displayValue, playerName, tableId, extraData, (success) =>
		{
			callBackSuccess = success;

			callback.Invoke(success, string.Empty);
		});
	}

	public void LoadTop10(int tableId, Action<LeaderboardEntry[]> callback)
	{
		if (tableId == -1)
			return;

		GameJolt.API.Scores.Get((results) => callback.Invoke(ScoresToEntries(results)), tableId, 10, false);
	}

	public void LoadOwnScore(int tableId, Action<LeaderboardEntry> callback)
	{
		GameJolt.API.Scores.Get(ScoreManager.GetLeaderboardID(), (scores) =>
		{
			if (scores == null || scores.Length == 0)
			{
				// With no stored score, an empty entry is sent on, and AddRank returns it without
				// a rank request if its value is zero.
				AddRank(tableId, new LeaderboardEntry(), callback);
			}
			else
			{
				AddRank(tableId, ScoreToEntry(scores[0]), callback);
			}
		}, tableId, 1);
	}

	public static void AddRank(int tableId, LeaderboardEntry entry, Action<LeaderboardEntry> callback)
	{
		// A zero value counts as no score, so the entry goes back at once without a rank.
		if (entry.value == 0)
		{
			callback.Invoke(entry);
			return;
		}

		GameJolt.API.Scores.GetRank(entry.value, tableId, (rank) => 
		{
			entry.rank = rank;

			callback.Invoke(entry);

		});
	} 

	public void GetRank(int tableId, int score, Action<int> callback)
	{
		GameJolt.API.Scores.GetRank(score, tableId, (rank) =>
		{
			callback.Invoke(rank);
		});
	}

	public void LoadScoresAbove(int tableId, int score, int count, Action<LeaderboardEntry[]> callback)
	{
		if (tableId == -1)
			return;

		GameJolt.API.Scores.GetBetterThan(score, (results) => callback.Invoke(ScoresToEntries(results)), tableId, count, false);
	}

	public void LoadScoresBelow(int tableId, int score, int count, Action<LeaderboardEntry[]> callback)
	{
		if (tableId == -1)
			return;

		GameJolt.API.Scores.GetWorseThan(score, (results) => callback.Invoke(ScoresToEntries(results)), tableId, count, false);
	}
	
	public void LoadClose5(int tableId, int score, Action<LeaderboardEntry[]> callback)
	{
		if (tableId == -1)
			return;
	}

	/// <summary>
	/// Null input returns null. Otherwise entries keep the input order, and any per-entry callback
	/// runs right after each conversion.
	/// </summary>
	public static LeaderboardEntry[] ScoresToEntries(GameJolt.API.Objects.Score[] scores, Action<LeaderboardEntry> perEntryCallback = null)
	{
		if (scores == null)
			return null;

        LeaderboardEntry[] entries = new LeaderboardEntry[scores.Length];

		if (perEntryCallback == null)
		{
			for (int i = 0; i < scores.Length; i++)
			{
				entries[i] = ScoreToEntry(scores[i]);
			}
		}
		else
		{
			for (int i = 0; i < scores.Length; i++)
			{
				entries[i] = ScoreToEntry(scores[i]);

				perEntryCallback.Invoke(entries[i]);
			}
		}

		return entries;
	}

	public static LeaderboardEntry ScoreToEntry(GameJolt.API.Objects.Score score)
	{
		string extraData = score.Extra;

		return new LeaderboardEntry()
		{
			playerName = ScoreManager.GetPlayerName(extraData),
			value = score.Value,
			displayValue = score.Text,
			replay = ScoreManager.GetDelimitedString(extraData, 1),
			version = ScoreManager.GetVersionString(extraData)
		};
	}
}
