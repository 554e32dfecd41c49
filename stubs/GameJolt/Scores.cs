// Stand-in for the GameJolt client API: the score calls that src/GameJoltController.cs makes. The
// score tables are kept in a file under Application.persistentDataPath, so a later run sees them,
// and each call answers through its callback on a later frame, as the web call would. Tables sort
// as the game's time tables do: fewer frames rank better.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace GameJolt.API
{
    public static class Scores
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "GameJoltScores.json");

        public static void Add(int value, string text, string guestName, int table, string extra, Action<bool> callback)
        {
            List<Objects.Score> scores = Load();
            scores.Add(new Objects.Score { Table = table, Value = value, Text = text, Extra = extra, Guest = guestName });
            File.WriteAllText(FilePath, JsonSerializer.Serialize(scores));
            Requests.Answer(() => callback(true));
        }

        public static void Get(Action<Objects.Score[]> callback, int table, int limit, bool currentUserOnly)
        {
            Objects.Score[] scores = Table(table).Take(limit).ToArray();
            Requests.Answer(() => callback(scores));
        }

        public static void Get(string guest, Action<Objects.Score[]> callback, int table, int limit)
        {
            Objects.Score[] scores = Table(table).Where(x => x.Guest == guest).Take(limit).ToArray();
            Requests.Answer(() => callback(scores));
        }

        /// <summary>The rank a score of this value has: one more than the scores better than it.</summary>
        public static void GetRank(int value, int table, Action<int> callback)
        {
            int rank = Table(table).Count(x => x.Value < value) + 1;
            Requests.Answer(() => callback(rank));
        }

        /// <summary>The scores better than the value nearest to it, in the table's order.</summary>
        public static void GetBetterThan(int value, Action<Objects.Score[]> callback, int table, int limit, bool currentUserOnly)
        {
            Objects.Score[] scores = Table(table).Where(x => x.Value < value).Reverse().Take(limit).Reverse().ToArray();
            Requests.Answer(() => callback(scores));
        }

        /// <summary>The scores worse than the value nearest to it, in the table's order.</summary>
        public static void GetWorseThan(int value, Action<Objects.Score[]> callback, int table, int limit, bool currentUserOnly)
        {
            Objects.Score[] scores = Table(table).Where(x => x.Value > value).Take(limit).ToArray();
            Requests.Answer(() => callback(scores));
        }

        /// <summary>A table's scores, best first; equal values in the order they were added.</summary>
        static IEnumerable<Objects.Score> Table(int table)
        {
            return Load().Where(x => x.Table == table).OrderBy(x => x.Value);
        }

        static List<Objects.Score> Load()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Objects.Score>>(File.ReadAllText(FilePath)) : new List<Objects.Score>();
        }
    }

    /// <summary>Hands the answers of the calls to their callbacks, each on a frame after its call.</summary>
    class Requests : MonoBehaviour
    {
        static Requests instance;
        readonly List<(int frame, Action answer)> pending = new List<(int, Action)>();

        public static void Answer(Action answer)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("GameJoltAPI");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Requests>();
            }
            instance.pending.Add((EngineHost.FrameCount, answer));
        }

        void Update()
        {
            var due = pending.Where(x => x.frame < EngineHost.FrameCount).ToList();
            pending.RemoveAll(x => x.frame < EngineHost.FrameCount);
            foreach (var (_, answer) in due)
                answer();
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

        public string Guest { get; set; }

        public int Table { get; set; }
    }
}
