using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// A keys script: one line per stretch of frames, "&lt;frames&gt; [Key+Key+...]" with KeyCode names,
    /// holding those keys for that many frames. "#" starts a comment; blank lines are skipped.
    /// </summary>
    public class KeysScript
    {
        public struct Stretch
        {
            public int frames;
            public KeyCode[] keys;
        }

        public readonly List<Stretch> stretches = new List<Stretch>();

        public int TotalFrames
        {
            get
            {
                int total = 0;
                foreach (Stretch s in stretches)
                    total += s.frames;
                return total;
            }
        }

        public static KeysScript Load(string path)
        {
            return Parse(File.ReadAllLines(path));
        }

        public static KeysScript Parse(IEnumerable<string> lines)
        {
            var script = new KeysScript();
            int number = 0;
            foreach (string raw in lines)
            {
                number++;
                string line = raw;
                int comment = line.IndexOf('#');
                if (comment >= 0)
                    line = line.Substring(0, comment);
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                if (parts.Length > 2 || !int.TryParse(parts[0], out int frames) || frames < 0)
                    throw new FormatException($"keys script line {number}: expected '<frames> [Key+Key+...]', got '{raw}'");
                var keys = new List<KeyCode>();
                if (parts.Length == 2)
                {
                    foreach (string name in parts[1].Split('+'))
                    {
                        if (!Enum.TryParse(name, false, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key))
                            throw new FormatException($"keys script line {number}: unknown key '{name}'");
                        keys.Add(key);
                    }
                }
                script.stretches.Add(new Stretch { frames = frames, keys = keys.ToArray() });
            }
            return script;
        }
    }
}
