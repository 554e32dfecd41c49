// Stand-in for the GameJolt client API: the score calls that src/GameJoltController.cs makes, over
// score tables kept in memory.
using System;
using System.Collections.Generic;

namespace GameJolt.API
{
    public static class Scores
    {
        static readonly Dictionary<int, List<Objects.Score>> tables = new Dictionary<int, List<Objects.Score>>();

        public static void Add(int value, string text, string guestName, int table, string extra, Action<bool> callback)
        {
            if (!tables.ContainsKey(table))
            {
                tables[table] = new List<Objects.Score>();
            }
            tables[table].Add(new Objects.Score { Value = value, Text = text, Extra = extra, Guest = guestName });
            callback(true);
        }

        public static void Get(Action<Objects.Score[]> callback, int table, int limit, bool currentUserOnly)
        {
            throw new NotImplementedException("Leaderboards and replays");
        }

        public static void Get(string guest, Action<Objects.Score[]> callback, int table, int limit)
        {
            throw new NotImplementedException("Leaderboards and replays");
        }

        public static void GetRank(int value, int table, Action<int> callback)
        {
            throw new NotImplementedException("Leaderboards and replays");
        }

        public static void GetBetterThan(int value, Action<Objects.Score[]> callback, int table, int limit, bool currentUserOnly)
        {
            throw new NotImplementedException("Leaderboards and replays");
        }

        public static void GetWorseThan(int value, Action<Objects.Score[]> callback, int table, int limit, bool currentUserOnly)
        {
            throw new NotImplementedException("Leaderboards and replays");
        }
    }
}

namespace GameJolt.API.Objects
{
    public class Score
    {
        public int Value { get; set; }

        public string Text { get; set; }

        public string Extra { get; set; }

        internal string Guest { get; set; }
    }
}
