using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// A keys script: one line per stretch of frames, "&lt;frames&gt; [Key+Key+...]" with KeyCode names,
    /// holding those keys for that many frames. An entry may also be a gamepad button, "Button0" to
    /// "Button11", held, or a virtual axis at a value, "Axis1=-1" to "Axis10=1", for the stretch.
    /// A line "joystick [name]" plugs a gamepad of that name (none: unplugs it) from the next stretch
    /// on. "#" starts a comment; blank lines are skipped.
    /// </summary>
    public class KeysScript
    {
        public struct Stretch
        {
            public int frames;
            public KeyCode[] keys;
            public string[] buttons;
            public KeyValuePair<string, float>[] axes;
            /// <summary>The joystick names from this stretch on; null keeps them.</summary>
            public string[] joysticks;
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
            string[] joysticks = null;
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
                if (parts[0] == "joystick")
                {
                    string name = line.Trim().Substring("joystick".Length).Trim();
                    joysticks = name.Length > 0 ? new[] { name } : new string[0];
                    continue;
                }
                if (parts.Length > 2 || !int.TryParse(parts[0], out int frames) || frames < 0)
                    throw new FormatException($"keys script line {number}: expected '<frames> [Key+Key+...]' or 'joystick [name]', got '{raw}'");
                var keys = new List<KeyCode>();
                var buttons = new List<string>();
                var axes = new List<KeyValuePair<string, float>>();
                if (parts.Length == 2)
                {
                    foreach (string name in parts[1].Split('+'))
                    {
                        string[] axis = name.Split('=');
                        if (axis.Length == 2 && Gamepad(axis[0], "Axis", 1, 10) && float.TryParse(axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                            axes.Add(new KeyValuePair<string, float>(axis[0], value));
                        else if (Gamepad(name, "Button", 0, 11))
                            buttons.Add(name);
                        else if (Enum.TryParse(name, false, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key))
                            keys.Add(key);
                        else
                            throw new FormatException($"keys script line {number}: unknown key '{name}'");
                    }
                }
                script.stretches.Add(new Stretch { frames = frames, keys = keys.ToArray(), buttons = buttons.ToArray(), axes = axes.ToArray(), joysticks = joysticks });
                joysticks = null;
            }
            return script;
        }

        /// <summary>Whether a name is the prefix and a number from first to last ("Button0", "Axis10").</summary>
        static bool Gamepad(string name, string prefix, int first, int last)
        {
            return name.StartsWith(prefix, StringComparison.Ordinal) && int.TryParse(name.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out int n)
                && n >= first && n <= last && name == prefix + n;
        }

        int fed = -1;

        /// <summary>
        /// Hands the engine the input of a frame: that of its stretch, when it differs from the frame
        /// before; past the end of the script none is held (a plugged gamepad stays).
        /// </summary>
        public void Feed(int frame)
        {
            int index = 0;
            for (int start = 0; index < stretches.Count && start + stretches[index].frames <= frame; index++)
                start += stretches[index].frames;
            if (index == fed)
                return;
            if (fed >= 0 && fed < stretches.Count)
            {
                foreach (string button in stretches[fed].buttons)
                    EngineHost.SetButton(button, false);
                foreach (var axis in stretches[fed].axes)
                    EngineHost.SetAxis(axis.Key, 0);
            }
            for (int skipped = fed + 1; skipped <= index && skipped < stretches.Count; skipped++)
                if (stretches[skipped].joysticks != null)
                    EngineHost.SetJoystickNames(stretches[skipped].joysticks);
            fed = index;
            if (index == stretches.Count)
            {
                EngineHost.SetHeldKeys(new KeyCode[0]);
                return;
            }
            EngineHost.SetHeldKeys(stretches[index].keys);
            foreach (string button in stretches[index].buttons)
                EngineHost.SetButton(button, true);
            foreach (var axis in stretches[index].axes)
                EngineHost.SetAxis(axis.Key, axis.Value);
        }
    }
}
