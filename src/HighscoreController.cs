using System.Collections.Generic;
using UnityEngine;


public class HighscoreController : MonoBehaviour
{
	/// <summary>
	/// A table never holds more than this many scores.
	/// </summary>
	public const int MAX_TABLE_SIZE = 10;
	Dictionary<string, List<uint>> levelHighScores = new Dictionary<string, List<uint>>();

	List<uint> GetHighscoreList(string sceneName)
	{
		if (!levelHighScores.ContainsKey(sceneName))
		{
			levelHighScores.Add(sceneName, new List<uint>());
		}
		return levelHighScores[sceneName];
	}

	/// <summary>
	/// Keeps the list in descending order; ties go before equal scores, and a score lower than all
	/// ten of a full table is dropped.
	/// </summary>
	public static void AttemptToAddScoreToTable(uint score, List<uint> highscoreList)
	{
		// If table is max size, silently reject if scores are low.


		for (int i = 0; i < MAX_TABLE_SIZE; i++)
		{
			// If index i is out of bounds i.e. at the end of the list (probably the last element in list), add element.
			if (i == highscoreList.Count)
			{
				highscoreList.Add(score);
				break;
			}

			if (score >= highscoreList[i])
			{
				highscoreList.Insert(i, score);
				break;
			}
		}


		// Trim excess
		if (highscoreList.Count > MAX_TABLE_SIZE)
		{
			// Remove all elements from index MAX_TABLE_SIZE onwards.
			highscoreList.RemoveRange(MAX_TABLE_SIZE, highscoreList.Count - MAX_TABLE_SIZE);
		}
	}
}
