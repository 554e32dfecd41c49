using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

public class TimerReader : MonoBehaviour {
    static string path = Application.dataPath + "/times.txt";

    static void MakeTxtFile () {
        if (File.Exists(path)) {
            return;
        }
        StreamWriter writer = File.CreateText(path);
        // Line one holds the top time and line two the previous time; zero means no top time yet.
        writer.WriteLine("0");
        writer.WriteLine("0");
        writer.Close();
    }

    // Read the times from the file
    public static string[] ReadTimes (bool convert = true) {
        MakeTxtFile();
        var filestream = File.OpenRead(path);

        string[] file = File.ReadAllLines(path);
        filestream.Close();

        if (!convert) return file;

        for (int i = 0; i < file.Length; i ++) {
            file[i] = TimeToString(float.Parse(file[i]));
        }
        return file;
    }
    // Convert a float time like 62.916 to 01:02.916
    public static string TimeToString (float time) {
        float minutes = Mathf.Floor(time / 60);
        float seconds = time % 60;

        string final = "";

        if (minutes < 10) {
            final = final + "0";
        }
        // Only minutes below 10 get padded; 6000 seconds prints as 100:00.000.
        final = final + minutes.ToString() + ":";
        if (seconds < 10) {
            final = final + "0";
        }
        final = final + seconds.ToString("F3");
        return final;
    }
    // Write a new time into the file
    public static void WriteTimes (float time) {
        MakeTxtFile();
        string[] times = ReadTimes(false);     // Get a string[] with all of the times
        List<float> values = new List<float>();
        // Convert all of the strings to floats
        for (int i = 0; i < times.Length; i++) {
            values.Add(float.Parse(times[i]));
        }

        // If this time is a new top time or no 1st place exists, set it as the new 1st place
        if (time < values[0] || values[0] == 0) {
            values[0] = time;
        }
        // Set second place to the new time
        values[1] = time;

        // Push the list values back into the array
        for (int i = 0; i < times.Length; i++) {
            times[i] = values[i].ToString();
        }

        // Only the first two lines are written back; any extra lines are dropped.
        StreamWriter writer = File.CreateText(path);
        writer.WriteLine(times[0]);
        writer.WriteLine(times[1]);
        writer.Close();
    }
}
