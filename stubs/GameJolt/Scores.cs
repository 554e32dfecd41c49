// Stand-in for the GameJolt client API: the score calls that src/GameJoltController.cs makes.
using System;

namespace GameJolt.API
{
    public static class Scores
    {
        public static void Add(int value, string text, string guestName, int table, string extra, Action<bool> callback)
        {
            throw new NotImplementedException("Leaderboards and replays");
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
    }
}
