/*
 * Exposes the last-awakened manager's LevelData statically, and reading it before any Awake
 * throws. LevelData converts implicitly to and from its uint ID, and conversion from uint leaves
 * the other fields at their defaults.
 */
using System;
using UnityEngine;

public class LevelDataManager : MonoBehaviour
{
    public LevelData levelData = new LevelData();

	public static LevelData LevelData
	{
		get { return Instance.levelData; }
	}

	private static LevelDataManager Instance
	{
		get; set;
	}

	void Awake()
	{
		Instance = this;
	}
}
[Serializable]
public struct LevelData
{
	public uint ID;
	[HideInInspector] public uint totemsCollected;
	[HideInInspector] public float highScore;

	static public implicit operator uint(LevelData iD)
	{
		return iD.ID;
	}
	static public implicit operator LevelData(uint iD)
	{
		return new LevelData() { ID = iD };
	}
}
