using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using ValviRio.KingsBird.Save;

/// <summary>
/// Runs the built host program as a subprocess, each run with a fresh data folder, and reads its
/// output: the log lines and the trace lines.
/// </summary>
public static class HostRunner
{
    public class Trace
    {
        public int frame;
        public string scene;
        public double x, y, vx, vy;
        public bool hasPlayer;
        public string grounded, killed, paused, sel, hud;
        // The fields after hud, by name (anim, surface, cloaking, checkpoint, cam, ...).
        public Dictionary<string, string> fields = new Dictionary<string, string>();
    }

    static readonly Regex TraceLine = new Regex(
        @"^trace frame=(\d+) scene=(\S*) pos=(\S+) vel=(\S+) grounded=(\S+) killed=(\S+) paused=(\S+) sel=(.*?) hud=(.*?)((?: [a-z]+=.*)?)$");
    // A field's value runs to the next " name=" (texts may hold spaces).
    static readonly Regex Field = new Regex(@" ([a-z]+)=(.*?)(?= [a-z]+=|$)");

    /// <summary>A keys script of host/keys, found above the test's folder.</summary>
    public static string Keys(string name)
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string path = Path.Combine(dir.FullName, "host", "keys", name);
            if (File.Exists(path))
                return path;
        }
        throw new FileNotFoundException(name);
    }

    /// <summary>The output lines of `host args... --data &lt;fresh temp folder&gt;`; throws if it fails.</summary>
    public static List<string> Run(params string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "host-data-" + Guid.NewGuid().ToString("N"));
        try
        {
            return RunIn(data, args);
        }
        finally
        {
            if (Directory.Exists(data))
                Directory.Delete(data, true);
        }
    }

    /// <summary>The output lines of `host args... --data data`, a folder that is kept; throws if it fails.</summary>
    public static List<string> RunIn(string data, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        start.ArgumentList.Add("exec");
        start.ArgumentList.Add(typeof(Host.Program).Assembly.Location);
        foreach (string a in args)
            start.ArgumentList.Add(a);
        start.ArgumentList.Add("--data");
        start.ArgumentList.Add(data);
        using (Process process = Process.Start(start))
        {
            var lines = new List<string>();
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            string errors = process.StandardError.ReadToEnd();
            if (!process.WaitForExit(300000))
            {
                process.Kill(true);
                throw new TimeoutException("host did not finish: " + string.Join(" ", args));
            }
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new Exception($"host exited with {process.ExitCode}:\n{errors}\n{string.Join("\n", lines.TakeLast(20))}");
            return lines;
        }
    }

    public static List<Trace> Traces(IEnumerable<string> lines)
    {
        var traces = new List<Trace>();
        foreach (string line in lines)
        {
            Match m = TraceLine.Match(line);
            if (!m.Success)
                continue;
            var t = new Trace {
                frame = int.Parse(m.Groups[1].Value),
                scene = m.Groups[2].Value,
                grounded = m.Groups[5].Value,
                killed = m.Groups[6].Value,
                paused = m.Groups[7].Value,
                sel = m.Groups[8].Value,
                hud = m.Groups[9].Value
            };
            (t.x, t.y) = Pair(m.Groups[3].Value);
            (t.vx, t.vy) = Pair(m.Groups[4].Value);
            t.hasPlayer = m.Groups[3].Value != "-" && m.Groups[4].Value != "-";
            foreach (Match f in Field.Matches(m.Groups[10].Value))
                t.fields[f.Groups[1].Value] = f.Groups[2].Value;
            traces.Add(t);
        }
        return traces;
    }

    /// <summary>A traced "(x,y)" as numbers; NaN for "-".</summary>
    public static (double x, double y) Pair(string text)
    {
        if (text == "-")
            return (double.NaN, double.NaN);
        string[] parts = text.Trim('(', ')').Split(',');
        return (double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
    }

    /// <summary>Settings.dat in a data folder as UserSettings writes it: the defaults with a change.</summary>
    public static void SaveSettings(string data, Func<UserSettings, UserSettings> change)
    {
        Directory.CreateDirectory(data);
        using (FileStream file = File.Create(Path.Combine(data, "Settings.dat")))
#pragma warning disable SYSLIB0011
            new BinaryFormatter().Serialize(file, change(UserSettings.Default()));
#pragma warning restore SYSLIB0011
    }

    /// <summary>
    /// A scene started in this process from the title (title.keys, 160 frames) with a data folder of
    /// its own: the fixture of an in-process rule test class.
    /// </summary>
    public class Started : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));

        public Started(string scene)
        {
            if (Host.Program.Main(new[] { scene, Keys("title.keys"), "--frames", "160", "--data", Data }) != 0)
                throw new Exception("host did not start " + scene);
        }

        public void Dispose()
        {
            Directory.Delete(Data, true);
        }
    }

    /// <summary>Runs frames of the engine in this process (the in-process rule tests).</summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            UnityEngine.EngineHost.Frame();
    }
}
