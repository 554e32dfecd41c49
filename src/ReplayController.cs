/*
 * A lazily created persistent singleton holds a replay flag and the active ReplayData. LoadReplay
 * builds a file path from the scene name and time, and deserializes the file with a binder that
 * limits which types may be created. It then marks replay mode and loads the scene whose build
 * index is the replay's levelID.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReplayController : MonoBehaviour
{
    private static ReplayController instance;
    private bool isReplay;

    private ReplayData currentReplay;

    public static ReplayController Instance {
        get {
            if (instance == null) {
                // The object is created with the component already attached and kept across scene
                // loads, so the replay state set before LoadScene is still there afterwards.
                GameObject replayController = new GameObject("Replay Controller", typeof(ReplayController));
                DontDestroyOnLoad(replayController);
                instance = replayController.GetComponent<ReplayController>();
            }
            return instance;
        }
    }

    public static ReplayData CurrentReplay {
        get {
            return Instance.currentReplay;
        }
    }

    public static bool IsReplay {
        get {
            return Instance.isReplay;
        }
    }

    public static void TriggerReplay(ReplayData replay) {
        Instance.isReplay = true;
        Instance.currentReplay = replay;
    }

    public static void NoLongerReplay() {
        // Only the flag is cleared, and currentReplay keeps the last replay's data.
        Instance.isReplay = false;
    }

    // Code To Load Real Replays

    public static void LoadReplay(string sceneName, float time) {
        string replayPath = GetReplayLocation(sceneName, time);
        // When the file is missing, a warning is logged and the current replay state is left
        // unchanged.
        if (!File.Exists(replayPath)) {
                Debug.LogWarning("No file exists at " + replayPath);
            return;
        }

        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new ReplayBinder();
        FileStream file = File.Open(replayPath, FileMode.Open);

        ReplayData data;
        try {
            data = (ReplayData)bf.Deserialize(file);
        }
        finally {
            // Also runs when Deserialize throws, so the file handle is not left open.
            file.Close();
        }

        TriggerReplay(data);
        // levelID is used directly as the build index of the scene to load.
        SceneManager.LoadScene((int)data.levelID);
    }
    
    private static string GetReplayLocation(string sceneName, float time) {
        string path = "Assets/Replays";

        if (!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
        }

        // For example, scene "Level1" with time 12.5 gives "Assets/Replays/Level1
        // Time-12.5.replay". The number text follows the current culture's float formatting.
        return path + "/" + sceneName + " Time-" + time + ".replay";
    }

    /// <summary>
    /// Only lets replay files bind to the game's own types and generic collections
    /// </summary>
    private sealed class ReplayBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName) {
            // Only the simple name is compared, so "mscorlib, Version=…" reduces to "mscorlib".
            string asm = new AssemblyName(assemblyName).Name;
            bool isGame = asm == typeof(ReplayData).Assembly.GetName().Name;
            bool isCollection = asm == "mscorlib" && typeName.StartsWith("System.Collections.Generic.", StringComparison.Ordinal);
            // Any other type throws, which aborts Deserialize before the data is used.
            if (!isGame && !isCollection) {
                throw new SerializationException("Unexpected type in replay: " + typeName);
            }
            return Type.GetType(typeName + ", " + assemblyName, true);
        }
    }
}
