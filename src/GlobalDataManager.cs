/*
 * Keeps one PlayerData in a lazily created manager that survives scene loads, and records
 * per-level results keyed by the level's uint value. AttempSetLevelData keeps the highest totem
 * count and the lowest score. It stores the replay only when the score improves.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalDataManager : MonoBehaviour
{
	private static GlobalDataManager instance;
	public static GlobalDataManager Instance
	{
		get
		{
			// The first access creates a GameObject carrying this component and marks it
			// DontDestroyOnLoad.
			if (instance == null)
			{
				instance = new GameObject ("Global Data Manager", new [] { typeof (GlobalDataManager) }).GetComponentInChildren<GlobalDataManager> ();
				DontDestroyOnLoad (instance);
			}
			return instance;
		}
	}

	private PlayerData playerData = new PlayerData ();
	public static PlayerData PlayerData
	{
		get
		{
			return Instance.playerData;
		}
		set
		{
			Instance.playerData = value;
		}
	}

	public static void AttempSetLevelData (LevelData levelData, uint totemCount, float score, ReplayData buffers)
	{
		AttemptSetTotemData (levelData, totemCount);
		if (AttemptSetHighScore (levelData, score))
		{
			SetReplayBuffers (levelData, buffers);
		}
	}

	private static bool AttemptSetHighScore (LevelData levelData, float score)
	{
		var pd = PlayerData;
		// Lower scores win, and a level with no entry starts at float.MaxValue, so any first score
		// is stored. With 12.5 stored, a score of 10 replaces it and returns true, while 12.5
		// again returns false.
		var scores = pd.highScorePerLevel ?? (pd.highScorePerLevel = new Dictionary<uint, float> ());
		if (!scores.ContainsKey ((uint)levelData))
		{
			scores.Add ((uint)levelData, float.MaxValue);
		}
		if (scores [(uint)levelData] > score)
		{
			scores [(uint)levelData] = score;
			return true;
		}
		return false;
	}

	private static void SetReplayBuffers (LevelData levelID, ReplayData buffers)
	{
		var pd = PlayerData;
		var replays = pd.replayPerLevel ?? (pd.replayPerLevel = new Dictionary<uint, ReplayData> ());
		replays [(uint)levelID] = buffers;
	}

	private static void AttemptSetTotemData (LevelData levelID, uint totemCount)
	{
		var pd = PlayerData;
		var totems = pd.totemPerLevel ?? (pd.totemPerLevel = new Dictionary<uint, uint> ());
		if (!totems.ContainsKey ((uint)levelID))
		{
			totems.Add ((uint)levelID, 0);
		}
		if (totems [(uint)levelID] < totemCount)
		{
			totems [(uint)levelID] = totemCount;
		}
	}

	public static ReplayData GetReplayOfScene (LevelData levelData)
	{
		// Indexes the dictionary directly, so a level without a stored replay throws
		// KeyNotFoundException.
		return PlayerData.replayPerLevel [(uint)levelData];
	}
}
