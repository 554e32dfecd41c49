/*
 * Keeps the player's saved progress and moves the player into and out of levels. It is a singleton
 * component in the management scene. On wake it loads the save folder: it turns legacy .dat files
 * into numbered .sav slots, picks the active slot and keeps the pause-menu slot list in step.
 * StartLevel chooses a spawn point and hides and locks the player; FixedUpdate counts down and
 * then reveals them. FinishLevel and ExitOutOfLevel write collectibles, times and checkpoints back
 * into the active save. ActiveSave, currentNode, replayData and scoreSubmissionValid are the state
 * these methods share, and most paths end in RefreshAndSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using ValviRio.KingsBird.UI;
using ValviRio.KingsBird.Save;

public class PlayerPip : MonoBehaviour
{
    /// <summary>
    /// Load scans this folder for legacy .dat files and builds the "Old Saves" archive folder
    /// inside it.
    /// </summary>
    internal static string SaveFolder => Application.persistentDataPath;
    /// <summary>
    /// Load moves the legacy file here only when no file already exists at this path.
    /// </summary>
    internal string SavePath => Path.Combine(Application.persistentDataPath, "playerInfo.dat");

    /// <summary>
    /// Pairs a slot name with its PlayerData; each instance is written as "&lt;SaveName&gt;.sav"
    /// through the ISave extension.
    /// </summary>
    [Serializable]
    public class PlayerDat : IPlayerSaveData, ISave
    {
        private string _saveName;
        private PlayerData _playerData;

        public string SaveName { get => _saveName; set => _saveName = value; }
        public PlayerData PlayerData { get => _playerData; set => _playerData = value; }

        private const string FileExtention = ".sav";

        /// <summary>
        /// HasData relies on this check, so a save whose per-level dictionary is null counts as
        /// having no data, and LoadOrCreateSave replaces it.
        /// </summary>
        public bool Valid() => PlayerData != null && PlayerData.perLevelData != null;
        /// <summary>
        /// Returns at most five .sav files from the top folder. Every slot index used by the menu,
        /// SelectSaveFile and DeleteSave refers to this ordering as it stands when that code runs.
        /// </summary>
        public static IEnumerable<PlayerDat> Saves() => ISaveExtentions.FilesInSaveDir<PlayerDat>("*.sav", SearchOption.TopDirectoryOnly, true).Take(5);
    }

    public IPlayerSaveData ActiveSave { get; private set; }
    /// <summary>
    /// Before each read or write, copies the active save's current PlayerData into dataVisible. In
    /// the setter this copy happens before assignment, so dataVisible keeps the previous object
    /// until the next access. Returns null when there is no active save.
    /// </summary>
    public PlayerData data { get {
            if (ActiveSave != null) dataVisible = ActiveSave.PlayerData;
            return ActiveSave != null ? ActiveSave.PlayerData : null;
        }
        set {
            if (ActiveSave != null) dataVisible = ActiveSave.PlayerData;
            if (ActiveSave != null) ActiveSave.PlayerData = value;
        } }

    /// <summary>
    /// When set, StartLevel spawns at the current node's exceptionSpawn instead of the door's
    /// destination, then clears the flag so it applies to one entry only.
    /// </summary>
    private bool spawnException = false;

    /// <summary>
    /// Added to a non-checkpoint destination's position, so the player appears 64 units above it.
    /// </summary>
    private readonly Coord offset = new Coord(0, 64);
    /// <summary>
    /// A value of -1 means idle. StartLevel sets it to 30 or 1, and FixedUpdate reveals the player
    /// when it reaches 0; for example, 30 reveals the player on the 30th fixed step.
    /// </summary>
    private int countdown = -1;
    private Player player;
    private GameObject levelTotem;

    /// <summary>
    /// A queued replay. While it has a value, StartLevel skips the totem marker and FinishLevel
    /// submits no scores; finishing a normal level or exiting clears it.
    /// </summary>
    public Nullable<ReplayData> replayData;
    public bool hasReplayData = false;
    public bool playingReplay = false;

    /// <summary>
    /// Set in StartLevel only for normal levels played without assist mode, editor debug or replay
    /// input. FinishLevel needs it to record a time or submit scores.
    /// </summary>
    private bool scoreSubmissionValid = false;
    private bool currentVersionValid = false;


    public PlayerData dataVisible;
    public SceneNode currentNode;
    
    private static PlayerPip instance = null;

    /// <summary>
    /// Lazily finds the instance. If the management scene isn't loaded, asks LevelManager to load
    /// it and rechecks; it returns null if the scene is still not loaded, otherwise it takes the
    /// PlayerPip on the first matching root object. Awake also assigns the field directly.
    /// </summary>
    public static PlayerPip Instance
    {
        get
        {
            if (instance == null)
            {
                // Ensure we make a copy of the Scene struct so that we can check it's valid
                Scene managementScene = LevelManager.ManagementScene;
                if (!managementScene.isLoaded)
                {
                    LevelManager.LoadManagement();
                }

                if (!managementScene.isLoaded)
                {
                    return null;
                }

                foreach (GameObject gameObject in managementScene.GetRootGameObjects())
                {
                    if (Utils.HasComponent<PlayerPip>(gameObject))
                    {
                        instance = gameObject.GetComponent<PlayerPip>();
                        break;
                    }
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// True only with an active save whose Valid check passes.
    /// </summary>
    public bool HasData => ActiveSave != null ? ActiveSave.Valid() : false;

    /// <summary>
    /// Order matters: pause settings load first, because Load selects the slot named in
    /// settings.SaveName.
    /// </summary>
    void Awake()
    {
        instance = this;
        PauseMenuSettings settings = GameObject.Find("DDCanvas").GetComponentInChildren<PauseMenuSettings>();
        settings.Load();
        LoadOrCreateSave();
    }

    void Start()
    {
        // Hides a leftover "Scores" object if one exists.
        GameObject leftovers = GameObject.Find("Scores");
        if (leftovers != null)
        {
            leftovers.SetActive(false);
        }

        LoadSceneForPlayerSave();
    }

    /// <summary>
    /// Acts only while the management scene is active, unless forced after switching or creating a
    /// save. It resumes into the saved scene when that scene is valid and is a Hub; otherwise it
    /// loads the scene of LevelManager's first child node.
    /// </summary>
    private void LoadSceneForPlayerSave(bool force = false)
    {
        if(SceneManager.GetActiveScene() == LevelManager.ManagementScene || force)
        {
            SceneReference resumeLocation = data.savedResume.Item1;
            if (resumeLocation.IsValid && LevelManager.Instance.GetNode(resumeLocation).levelData.HasValue && 
                LevelManager.Instance.GetNode(resumeLocation).levelData.type == SceneNode.LevelType.Hub)
            {
                SceneChanger.Instance.ChangeScene(resumeLocation.Name);
            }
            else
            {
                SceneChanger.Instance.ChangeScene(LevelManager.Instance.transform.GetChild(0).GetComponent<SceneNode>().scene.Name);
            }
        }
    }

    /// <summary>
    /// Trace: a countdown of 1 drops to 0 in the same step, so the player is revealed and unlocked,
    /// doors are rechecked and the counter returns to -1. If player is null at 0, the next step
    /// only moves it to -1.
    /// </summary>
    void FixedUpdate()
    {
        if (countdown >= 0)
        {
            countdown--;
        }

        if ((countdown == 0) && (player != null))
        {
            player.Hidden = false;
            player.TogglePlayerLock(false);
            EndDoor.CheckAll();
            countdown = -1;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, 256f);
    }

    /// <summary>
    /// The DataDictionary indexer adds an entry on first access, so this returns a live record that
    /// FinishLevel and ExitOutOfLevel change before saving. Returns null without valid data.
    /// </summary>
    public LevelData GetPlayerLevelData() => HasData ? data.perLevelData[currentNode.scene] : null;
    public SceneNode.LevelData GetLevelData() => currentNode.levelData;

    /// <summary>
    /// After confirmation, i indexes Saves() as enumerated then. The chosen slot becomes active and
    /// is written, and its resume scene is loaded.
    /// </summary>
    public void SelectSaveFile(int i)
    {
        EventHandler<EventArgs> confirm = delegate (object a, EventArgs b) {
            ActiveSave = PlayerDat.Saves().ElementAt(i);
            RefreshAndSave();
            LoadSceneForPlayerSave(true);
            UpdateSaveMenus();
        };
        PauseMenu.instance.ConfirmationScreenAction("Load Game", "Are you sure you want to load this existing save?", confirm);
    }

    /// <summary>
    /// Deletes the file built from the slot's name and leaves ActiveSave untouched; the menu hides
    /// Delete for the active slot.
    /// </summary>
    public void DeleteSave(int index)
    {
        EventHandler<EventArgs> confirm = delegate (object a, EventArgs b) {
            PlayerDat save = PlayerDat.Saves().ElementAt(index);
            File.Delete((save.SaveName + ".sav").FileInSaveDir());
            UpdateSaveMenus();
        };
        PauseMenu.instance.ConfirmationScreenFadelessAction("Delete Save", "Are you sure you want to delete this save? This cannot be undone.", confirm);
    }

    /// <summary>
    /// Picks the first unused name from Save_0 to Save_4. If all five are taken, the loop ends with
    /// Save_4 and the new data is written under that name. Passing confirmed skips the dialog.
    /// </summary>
    public void ResetSave(bool confirmed = false)
    {
        EventHandler<EventArgs> confirm = delegate (object a, EventArgs b) {
            string candidateSaveName = "Save_0";
            var saves = PlayerDat.Saves().ToArray();
            for (var i = 0; i < 5; i++)
            {
                candidateSaveName = $"Save_{i}";
                if (!saves.Any(x => x.SaveName == candidateSaveName))
                {
                    break;
                }
            }
            ActiveSave = new PlayerDat() {
                SaveName = candidateSaveName,
                PlayerData = new PlayerData(),
            };
            Save();
            LoadSceneForPlayerSave(true);
        };
        if (confirmed)
        {
            confirm(this, EventArgs.Empty);
            return;
        }
        PauseMenu.instance.ConfirmationScreenAction("New Game", "Are you sure you want to create a new save?", confirm);
    }

    /// <summary>
    /// When the element count differs from the save count, destroys all elements and instantiates
    /// one per save. It then orders and labels each element and wires its buttons. Logs an error
    /// and stops if the menu object isn't found.
    /// </summary>
    void UpdateSaveMenus()
    {
        GameObject pauseMenu = GameObject.Find("DDCanvas/PauseMenu/Menu/Options/SavesGroup/Options");
        if (pauseMenu == null)
        {
            Debug.LogError("Save menu not found.");
            return;
        }
        UISavesController saveController = pauseMenu.GetComponent<UISavesController>();
        UISaveFileElement[] elements = saveController.GetComponentsInChildren<UISaveFileElement>(true);
        PlayerDat[] saves = PlayerDat.Saves().ToArray();

        if (elements.Length != saves.Length)
        {
            for (var i = 0; i < elements.Length; i++)
            {
                Destroy(elements[i].gameObject);
            }

            elements = new UISaveFileElement[saves.Length];
            for (var i = 0; i < saves.Length; i++)
            {
                elements[i] = Instantiate(saveController.savePrefab, saveController.transform).GetComponent<UISaveFileElement>();
            }
        }

        for (var i = 0; i < saves.Length; i++)
        {
            elements[i].transform.SetSiblingIndex(i);
            int saveIndex = 0;
            if (!int.TryParse(saves[i].SaveName.Substring("Save_".Length), out saveIndex))
            {
                // Possibly an old save file, use the current i
                saveIndex = i;
            }
            // For example, "Save_2" is labelled "Save Slot #3".
            elements[i].Name = $"Save Slot #{saveIndex+1}";
            // Copies the index so each listener captures its own value rather than the shared loop
            // variable.
            int ii = i;
            // The active slot gets no Load or Delete button.
            if (saves[i].SaveName == ActiveSave.SaveName)
            {
                elements[i].Load.gameObject.SetActive(false);
                elements[i].Delete.gameObject.SetActive(false);
            } else
            {
                elements[i].Load.gameObject.SetActive(true);
                elements[i].Delete.gameObject.SetActive(true);
                // Reused elements keep their old listeners, so these are cleared to stop handlers
                // from stacking.
                elements[i].Load.onClick.RemoveAllListeners();
                elements[i].Delete.onClick.RemoveAllListeners();
                elements[i].Load.onClick.AddListener(delegate () { SelectSaveFile(ii); });
                elements[i].Delete.onClick.AddListener(delegate () { DeleteSave(ii); });
            }
        }
        if (saves.Length >= 5)
        {
            // Then the empty save file button is the 6th child
            saveController.transform.GetChild(5).gameObject.SetActive(false);
        } else
        {
            // Otherwise shows the last child, the new-save button.
            saveController.transform.GetChild(saveController.transform.childCount - 1).gameObject.SetActive(true);
        }
    }

    public IEnumerable<string> AvailableSaveNames() => PlayerDat.Saves().Select(obj => obj.SaveName);

    /// <summary>
    /// If Load left no valid data, creates a default save named after the current slot count (two
    /// existing slots give "Save_2") and writes it.
    /// </summary>
    public void LoadOrCreateSave()
    {
        Load();
        if (!HasData)
        {
            string name = $"Save_{PlayerDat.Saves().Count().ToString()}";
            ActiveSave = DefaultSaveData;
            ActiveSave.SaveName = name;
            Save();
        }
    }

    /// <summary>
    /// Syncs currentNode and this object's position to LevelManager's current node, and writes only
    /// when there is valid data.
    /// </summary>
    public void RefreshAndSave()
    {
        currentNode = LevelManager.CurrentSceneNode;
        transform.position = currentNode.transform.position;
        if (HasData) Save();
    }

    /// <summary>
    /// Writes the slot, records its name in the pause settings so the next Awake selects it again,
    /// and refreshes the menu.
    /// </summary>
    public void Save()
    {
        if (!(ActiveSave is ISave)) return;
        (ActiveSave as ISave).SaveWithBinaryFormatter(ActiveSave.SaveName + ".sav");
        PauseMenuSettings settings = GameObject.Find("DDCanvas").GetComponentInChildren<PauseMenuSettings>();
        settings.settings.SaveName = ActiveSave.SaveName;
        UpdateSaveMenus();
        Debug.Log("Save player data.", this);
    }

    /// <summary>
    /// Builds a new object on every access, with initialized set to true.
    /// </summary>
    public IPlayerSaveData DefaultSaveData => new PlayerDat()
    {
        SaveName = "Save_0",
        PlayerData = new PlayerData()
        {
            initialized = true
        },
    };

    /// <summary>
    /// Works in four phases: move the legacy file into SavePath, convert each .dat file in the save
    /// folder into a .sav slot, choose the active save, and normalize scene keys.
    /// </summary>
    public void Load()
    {
        string savefileOld = UnityEngine.Application.persistentDataPath + "/../../ValviRio/KingsBird/playerInfo.dat";
        try
        {
            // Any failure in this move is ignored and loading continues.
            if (File.Exists(savefileOld) && !File.Exists(SavePath)) File.Move(savefileOld, SavePath);
        }
        catch
        {
        }

        var bufferSaves = Directory.GetFiles(SaveFolder, "*.dat");
        var saves = PlayerDat.Saves();

        foreach (var buffer in bufferSaves)
        {
            if (File.Exists(buffer))
            {
                try
                {
                    using (FileStream file = File.OpenRead(buffer))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        PlayerData recent = (PlayerData)bf.Deserialize(file);

                        // Uses the first name from Save_0 to Save_99 that no listed save already
                        // has.
                        string saveName = "Save_0";
                        for (int i = 0; i < 100; i++)
                        {
                            saveName = $"Save_{i}";
                            if (!saves.Any(x => x.SaveName == saveName))
                            {
                                break;
                            }
                        }
                        PlayerDat dat = new PlayerDat();
                        dat.SaveName = saveName;
                        dat.PlayerData = recent;
                        dat.SaveWithBinaryFormatter(dat.SaveName + ".sav");
                    }
                    // A file is archived only after it was read and rewritten. An exception skips
                    // the move and leaves the file in place for the next Load.
                    var oldSaveFolder = Path.Combine(PlayerPip.SaveFolder, "Old Saves");
                    if (!Directory.Exists(oldSaveFolder)) Directory.CreateDirectory(oldSaveFolder);
                    var newLocation = Path.Combine(oldSaveFolder, Path.GetFileName(buffer));
                    File.Move(buffer, newLocation);
                } catch
                {
                }
            }
        }
        // Selection order: the slot named in the pause settings, then the first slot, then a new
        // default.
        PauseMenuSettings pause = GameObject.Find("DDCanvas").GetComponentInChildren<PauseMenuSettings>();
        saves = PlayerDat.Saves();
        if (pause != null)
            ActiveSave = saves.FirstOrDefault(x => x.SaveName == pause.settings.SaveName);
        if (ActiveSave == null)
            ActiveSave = saves.FirstOrDefault();
        if (ActiveSave == null)
            ActiveSave = DefaultSaveData;

        // Rebuilds the per-level dictionary with keys passed through SceneReference.Verify, and
        // replaces the stored one only if at least one key changed.
        if(ActiveSave != null)
        {
            var oldData = ActiveSave.PlayerData.perLevelData;
            var newData = new DataDictionary();
            var requiresConversion = false;
            foreach (var data in oldData)
            {
                var newRef = SceneReference.Verify(data.Key);
                if (!newRef.Matches(data.Key)) requiresConversion = true;
                newData.Add(newRef, data.Value);
            }
            if (requiresConversion) ActiveSave.PlayerData.perLevelData = newData;
            Debug.Log("Load player data.", this);
            UpdateSaveMenus();
        }
    }

    public void InvalidateSubmission() => scoreSubmissionValid = false;

    /// <summary>
    /// Updates currentNode first, because every later step reads it. The spawn destination is
    /// picked in order: saved checkpoint, then the door from the previous node, then the first
    /// StartPoint.
    /// </summary>
    public void StartLevel(Player player)
    {
        AudioPool.muteOneShots = false;
        this.player = player;
        SceneNode lastNode = currentNode;
        currentNode = LevelManager.CurrentSceneNode;
        transform.position = currentNode.transform.position;
        MenuInputModuleUpdater.Enabled = false;

        Transform destination = null;
        // An uncompleted normal level without a replay gets a totem at its first end point, drawn
        // behind the scene. Its Totem component is removed, so it is only visual.
        if (!GetPlayerLevelData().completed && currentNode.levelData.type == SceneNode.LevelType.Level && !replayData.HasValue)
        {
            if (levelTotem != null) Destroy(levelTotem);
            EndPoint endPoint = currentNode.GetEndPoints().First();
            levelTotem = Instantiate(Resources.Load<GameObject>("AddableObjects/TotemCollect"),
                new Vector3(endPoint.transform.position.x, endPoint.transform.position.y, 0),
                endPoint.transform.rotation);
            levelTotem.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "Background";
            levelTotem.GetComponentInChildren<SpriteRenderer>().sortingOrder = -1;
            Destroy(levelTotem.GetComponent<Totem>());
        }
        // With ResumeCheckpoints on, looks up the checkpoint stored when the player last exited
        // this level.
        if (AssistModeController.Instance.ResumeCheckpoints && currentNode.levelData.HasValue)
        {
            var levelData = GetPlayerLevelData();
            Debug.Log($"Attempt resume level: {levelData.savedCheckpoint.Item1}");
            if (levelData.savedCheckpoint.Item1 != null) destination = FindCheckpoint(levelData.savedCheckpoint);
        }
        // Used only when entering a different node than before. The destination comes from the
        // previous node's end point that leads to this scene, or from exceptionSpawn when
        // spawnException is set.
        if (destination == null && lastNode != null && lastNode != currentNode && currentNode.levelData.HasValue)
        {
            SceneNode.StringVector2Pair dest;
            if (!spawnException)
                dest = lastNode.EndPoints.Values.FirstOrDefault(x => x.scene.Name == currentNode.scene.Name).destination;
            else {
                dest = currentNode.levelData.exceptionSpawn;
                spawnException = false;
            }
            destination = FindDestination(dest);
        }
        if (destination == null)
        {
            var startPoints = MasterController.GetObjects().ListOutAllObjects<StartPoint>();
            destination = startPoints.Count > 0 ? startPoints[0].transform : null;
        }
        // Editor debug mode keeps the player where they already are.
        if (destination != null && !EditorManager.debug)
        {
            if (destination.gameObject.HasComponent<Checkpoint>())
            {
                player.Checkpoint = destination.gameObject.GetComponent<Checkpoint>();
                player.Position = player.Checkpoint.FinalSpawnPosition;
            }
            else player.Position = (Coord)destination.position + offset;
            player.TogglePlayerLock(true);
            player.Hidden = true;
            // If a destination has both components, the StartPoint's instantTransition wins. The
            // EndPoint is marked suppressInstant.
            bool isInstant = false;
            if (destination.gameObject.HasComponent<EndPoint>())
            {
                isInstant = destination.gameObject.GetComponent<EndPoint>().instantTransition;
                destination.gameObject.GetComponent<EndPoint>().suppressInstant = true;
            }
            if (destination.gameObject.HasComponent<StartPoint>())
            {
                isInstant = destination.gameObject.GetComponent<StartPoint>().instantTransition;
            }
            // A normal entry plays a sound, attaches a beam effect to the destination and reveals
            // the player after 30 fixed steps; an instant entry reveals them after one step.
            if (!isInstant)
            {
                AudioPool.PlayOneShot(SoundEffects.SFX["LevelEnter"], 1, 1);
                var go = Instantiate(Resources.Load<GameObject>("FX/FlowBeam"), destination.position + new Vector3(0.0f, 16.0f), Quaternion.identity);
                go.transform.SetParent(destination);
                countdown = 30;
            }
            else
            {
                countdown = 1;
            }
        }
        else
        {
            player.Position = (Coord)player.transform.position;
        }
        // In a hub, stores the scene and the spawn's name and position as the resume point, or
        // "None" with the player's position, and then writes the save.
        if (currentNode.levelData.type == SceneNode.LevelType.Hub)
        {
            data.savedResume.Item1 = currentNode.scene;
            if (destination != null)
            {
                data.savedResume.Item2 = new Tuple<string, Tuple<float, float>>(destination.name, ((Vector2)destination.position).ToTuple());
            }
            else
            {
                data.savedResume.Item2 = new Tuple<string, Tuple<float, float>>("None", player.Position.V2.ToTuple());
            }
            RefreshAndSave();
        }
        if (currentNode.IsLevel && replayData.HasValue)
        {
            InputManager input = MasterController.GetInput();
            input.LoadReplayBuffers(replayData.Value);
        }

        // Only clean normal-level runs can submit scores; every other case clears the flag.
        if (currentNode.levelData.type == SceneNode.LevelType.Level && 
            !AssistModeController.Instance.AssistOn &&
            !EditorManager.debug &&
            !MasterController.GetInput().IsReplay)
        {
            scoreSubmissionValid = true;
        } else
        {
            InvalidateSubmission();
        }

        // Resets the collectible count for this attempt; FinishLevel compares against it.
        Collectibird.Total = 0;
        Cursor.visible = false;
        CompletedLevelInvoker.DoEvents();

        // Takes a replay flagged through hasReplayData into the input buffers and clears the flag,
        // so it plays once.
        if (hasReplayData)
        {
            playingReplay = true;
            InputManager input = MasterController.GetInput();
            input.LoadReplayBuffers(replayData.Value);
            hasReplayData = false;
        } else
        {
            playingReplay = false;
        }
    }

    /// <summary>
    /// Updates the live level record, writes it, and submits scores when the run was valid.
    /// </summary>
    public void FinishLevel(Player player, EndPoint door = null)
    {
        // Completed bonus level
        if (levelTotem != null)
        {
            Destroy(levelTotem);
        }
        LevelData currentData = GetPlayerLevelData();

        // Leaving a hub through a door makes that door the resume point.
        if (currentNode.levelData.type == SceneNode.LevelType.Hub && door != null)
        {
            data.savedResume.Item1 = currentNode.scene;
            data.savedResume.Item2 = new Tuple<string, Tuple<float, float>>(door.name, ((Vector2)door.transform.position).ToTuple());
        }
        // The best count never drops and never exceeds the level's total. For example, with a
        // total of 5, a best of 3 and a run of 4, min(5, max(4, 3)) gives 4.
        currentData.collectibirds = Math.Min(GetLevelData().collectibirds, Math.Max(Collectibird.Total, currentData.collectibirds));

        // Reset checkpoints
        currentData.savedCheckpoint = default(Tuple<string, Tuple<float, float>>);

        // Set time
        if (player.framesInLevel > 0 && scoreSubmissionValid)
        {
            // Records the time on a first completion, a faster run, or a stored time below 1. For
            // example, a stored 1200 frames and a run of 1100 gives 1100.
            if (!currentData.completed || player.framesInLevel < currentData.completionTime || currentData.completionTime < 1)
            {
                currentData.completionTime = player.framesInLevel;
            }
        }
        // The level counts as completed even when the time wasn't eligible.
        currentData.completed = true;
        AchievementController.Instance.FinishLevel(currentNode, player.framesInLevel);

        RefreshAndSave();
        LogText.Write("Finished Level " + currentNode.LevelName);

        // Submits an any% score on every valid run, and also a 100% score when this run's
        // collectible count equals the level's total.
        if (currentNode.levelData.type == SceneNode.LevelType.Level && scoreSubmissionValid)
        {
            if (!replayData.HasValue)
            {
                ScoreManager.SaveScore(currentNode.levelData.tableIDAnyPercent, false, currentNode);
                if (Collectibird.Total == currentNode.levelData.collectibirds)
                {
                    LogText.Write("Got a 100% clear on Level " + currentNode.LevelName);
                    ScoreManager.SaveScore(currentNode.levelData.tableID100Percent, true, currentNode);
                }
            }
        }

        if (currentNode.levelData.type == SceneNode.LevelType.Level)
        {
            if (replayData.HasValue)
            {
                replayData = null;
            }
        }
    }
    /// <summary>
    /// Stores the player's checkpoint name and position, or clears them, so StartLevel can resume
    /// there through FindCheckpoint.
    /// </summary>
    public void ExitOutOfLevel(Player player)
    {
        replayData = null;

        // Exit to Hub
        LevelData currentData = GetPlayerLevelData();

        if (player.Checkpoint == null)
        {
            currentData.savedCheckpoint = default(Tuple<string, Tuple<float, float>>);
        }
        else
        {
            currentData.savedCheckpoint = new Tuple<string, Tuple<float, float>>(player.Checkpoint.name, ((Vector2)player.Checkpoint.transform.position).ToTuple());
        }

        RefreshAndSave();
    }

    /// <summary>
    /// Matches name and exact position, preferring a StartPoint over an EndPoint, and returns null
    /// if neither matches.
    /// </summary>
    public static Transform FindDestination(SceneNode.StringVector2Pair destination)
    {
        StartPoint foundSP = MasterController.GetObjects().ListOutAllObjects<StartPoint>().FirstOrDefault(x => x.name == destination.str && (Vector2)x.transform.position == destination.val);
        EndPoint foundEP = MasterController.GetObjects().ListOutAllObjects<EndPoint>().FirstOrDefault(x => x.name == destination.str && (Vector2)x.transform.position == destination.val);
        return foundSP ? foundSP.transform : foundEP ? foundEP.transform : null;
    }

    /// <summary>
    /// Matches a Checkpoint by name and exact position against a stored (name, (x, y)) pair.
    /// </summary>
    public static Transform FindCheckpoint(Tuple<string, Tuple<float, float>> destination)
    {
        Checkpoint found = MasterController.GetObjects().ListOutAllObjects<Checkpoint>().FirstOrDefault(
            x => x.name == destination.Item1 && 
            (Vector2)x.transform.position == destination.Item2.ToVector2());
        return found ? found.transform : null;
    }

    /// <summary>
    /// Decodes the buffer string into a new ReplayData and queues it, so StartLevel feeds it to
    /// input and FinishLevel or ExitOutOfLevel clears it.
    /// </summary>
    public void QueueReplay(string replayBufferString, string versionString)
    {
        ReplayData replay = new ReplayData();
        replay.StringToBuffer(replayBufferString);
        replayData = replay;
    }

    public interface IPlayerSaveData
    {
        string SaveName { get; set; }
        PlayerData PlayerData { get; set; }

        bool Valid();
    }

    /// <summary>
    /// savedResume holds the resume scene plus a spawn object's name and its (x, y) position.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public bool initialized;
        public DataDictionary perLevelData = new DataDictionary();
        public Tuple<SceneReference, Tuple<string, Tuple<float, float>>> savedResume;
    }

    /// <summary>
    /// completionTime is in frames, and FormattedCompletionTime formats -1 while the level isn't
    /// completed.
    /// </summary>
    [Serializable]
    public class LevelData
    {
        public int collectibirds;
        public bool completed;
        public int completionTime;
        public Tuple<string, Tuple<float, float>> savedCheckpoint;

        public string FormattedCompletionTime => Utils.FormatFrameTime(completed ? completionTime : -1);
    }

    /// <summary>
    /// Keys compare by scene name and path. The getter never throws on a missing key: an invalid
    /// key logs an error and returns a new record that isn't stored, and a valid missing key gets a
    /// new stored record.
    /// </summary>
    [Serializable]
    public class DataDictionary: SerializableDictionary<SceneReference, LevelData>
    {
        public DataDictionary(): base(default(SceneComparer)){}
        public override LevelData this[SceneReference key]
        {
            get
            {
                if (!key.IsValid)
                {
                    Debug.LogError($"Attempted to get data of invalid scene: {key}");
                    return new LevelData();
                }
                if (!ContainsKey(key))
                {
                    Add(key, new LevelData());
                }
                return base[key];
            }
            set
            {
                base[key] = value;
            }
        }
    }

    /// <summary>
    /// Two scenes are equal when both name and path match. When hashing, a null name or path counts
    /// as the empty string.
    /// </summary>
    [Serializable]
    public struct SceneComparer : IEqualityComparer<SceneReference>
    {
        public bool Equals(SceneReference x, SceneReference y)
        {
            return x.Name.Equals(y.Name) && x.Path.Equals(y.Path);
        }

        public int GetHashCode(SceneReference obj)
        {
            // XOR of the name and path hashes, consistent with Equals comparing both.
            return (obj.Name == null ? string.Empty.GetHashCode() : obj.Name.GetHashCode()) ^
                (obj.Path == null ? string.Empty.GetHashCode() : obj.Path.GetHashCode());
        }
    }
}
