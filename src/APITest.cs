/*
 * Holds leaderboard query parameters and result entries as public fields, with no methods.
 */
using UnityEngine;

public class APITest : MonoBehaviour
{
	public int table;
	public int limit;
	public bool currentUserOnly;
	public string guest;

	public bool hasBetterThan;
	public int betterThan;
	public bool hasWorseThan;
	public int worseThan;

	public LeaderboardEntry[] entries;
}
