/*
 * Appends text lines to playerLog.txt under the persistent data path, opening and closing the file
 * on every call.
 */
using System.IO;
using UnityEngine;

public static class LogText {
    private static string savePath = Application.persistentDataPath + "/playerLog.txt";

    public static void Write(string info) {
        StreamWriter writer = new StreamWriter(savePath, true);
        writer.WriteLine(info);
        writer.Close();
    }

    public static void Clear() {
        // Removing the file first makes the header the file's first line.
        File.Delete(savePath);
        StreamWriter writer = new StreamWriter(savePath, true);
        writer.Write("------------- Debug Log -----------------");
        writer.WriteLine(" ");
        writer.Close();
    }
}
