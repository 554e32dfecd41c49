using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public struct ReplayData
{
    // PLAYER BUFFERS
    public Dictionary<int, Dictionary<uint, int>> buttonBuffers;
    /// <summary>
    /// Both maps are keyed by input index, then by step, and hold the raw value.
    /// </summary>
    public Dictionary<int, Dictionary<uint, int>> axisBuffers;
    // done to save space
    // Step -> (Raw Value)s

    public uint endTime;

    public uint levelID;
    public Coord startPosition;

    /// <summary>
    /// A struct's default constructor leaves both dictionaries null; use this constructor or
    /// StringToBuffer before touching the buffers.
    /// </summary>
    public ReplayData(uint levelID) {
        buttonBuffers = new Dictionary<int, Dictionary<uint, int>>();
        axisBuffers = new Dictionary<int, Dictionary<uint, int>>();

        endTime = 0;

        this.levelID = levelID;
        startPosition = Coord.Zero;
    }

    static int ButtonCount {
        get {
            return Calc.Length<InputManager.Key>();
        }
    }

    static int AxisCount {
        get {
            return Calc.Length<InputManager.Axis>();
        }
    }

    public void StringToBuffer(string bufferStrings) {
        buttonBuffers = new Dictionary<int, Dictionary<uint, int>>();
        axisBuffers = new Dictionary<int, Dictionary<uint, int>>();

        // Expects the layout from BuffersToString: the button block, a blank line, then the axis
        // block. Input with no blank line makes strs[1] throw.
        string[] strs = bufferStrings.Split(new string[] { "\n\n" }, StringSplitOptions.None);
        ToDoubleDict(buttonBuffers, strs[0]);
        ToDoubleDict(axisBuffers, strs[1]);
    }
    static void ToDoubleDict(Dictionary<int, Dictionary<uint, int>> dict, string str) {
        // Splitting on "|\n" works because each inner entry list ends in "|" followed by a
        // newline.
        string[] split = str.Split(new string[] { "|\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string posStr in split) {
            string[] pos_dict = posStr.Split(new string[] { ":\n" }, StringSplitOptions.None);
            Dictionary<uint, int> dict2 = new Dictionary<uint, int>();
            // A repeated index replaces the earlier inner dictionary rather than merging with it.
            dict[int.Parse(pos_dict[0])] = dict2;
            ToSingleDict(dict2, pos_dict[1]);
        }
    }
    static void ToSingleDict(Dictionary<uint, int> dict, string str) {
        // I don't know why but when I used string comparison for a newline it didn't trip, so
        str = str.Split(new string[] { "\n" }, StringSplitOptions.None)[0];
        string[] split = str.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string bufferStr in split) {
            if (bufferStr == string.Empty || bufferStr == "\n") {
                continue;
            }
            // An entry is "step,value", e.g. "12,-1" stores step 12 mapped to -1.
            dict[uint.Parse(bufferStr.Split(',')[0])] = int.Parse(bufferStr.Split(',')[1]);
        }
    }

    public string BuffersToString() {
        string buttonText = string.Empty;
        string axisText = string.Empty;
        foreach (var d in buttonBuffers) {
            buttonText += d.Key + ":\n";
            foreach (var d2 in d.Value) {
                buttonText += d2.Key + "," + d2.Value + "|";
            }
            buttonText += "\n";
        }
        foreach (var d in axisBuffers) {
            axisText += d.Key + ":\n";
            foreach (var d2 in d.Value) {
                axisText += d2.Key + "," + d2.Value + "|";
            }
            axisText += "\n";
        }

        // An input with no entries writes "3:\n\n", and that blank line would be taken as the
        // block separator on parsing, so it cannot round-trip. With no buttons at all, a newline
        // stands in for the button block's last one, so the separator is still a blank line.
        return (buttonText == string.Empty ? "\n" : buttonText) + "\n" + axisText;
    }

}
