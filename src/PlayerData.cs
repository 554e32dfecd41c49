/*
 * Serializable per-player record of totems, high scores and replays, each keyed by a uint level
 * id.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct PlayerData
{
    public Dictionary<uint, uint> totemPerLevel;
    public Dictionary<uint, float> highScorePerLevel;
    public Dictionary<uint, ReplayData> replayPerLevel;
}
