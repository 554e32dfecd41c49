/*
 * Fills and shows a UI panel describing where an end point's door leads: the target's name,
 * collected birds and best time, or the birds required for a hub. The panel objects sit in static
 * fields shared by every instance and are found or created only by the first Awake. Each instance
 * then gets its own end point through SetEndPoint, which must run before UpdateData, since
 * UpdateData reads the door, hub flag and bird counts cached there. ToggleVisibility shows or
 * hides the shared panel and updates its highscore and leaderboard state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoDisplay : MonoBehaviour
{
    public static GameObject uiDisplay;
    private static GameObject uiTime;
    private static GameObject uiScore;
    private static GameObject uiName;
    private static GameObject uiRequired;
    private static LevelInfoPanel levelInfoPanel;
    private EndPoint point;
    private EndDoor door;
    private bool nextLevelIsMainHub;
    private int birdsCollected;
    private int totalBirds;

    private void Awake()
    {
        // The fields are static, so later instances skip this. If no canvas is found, uiDisplay
        // may already be set from the singleton while the child references stay null.
        if (uiDisplay == null) // Find these UI elements 1 time
        {
            if (LevelInfoPanel.Singleton != null)
            {
                uiDisplay = LevelInfoPanel.Singleton.gameObject;
            }

            GameObject canvas = GameObject.Find("DDCanvas_LevelInfoPanel");
  
            if (canvas != null)
            {
                if (uiDisplay == null)
                {
                    // Loaded from Resources only when no LevelInfoPanel singleton exists.
                    uiDisplay = Instantiate(Resources.Load<GameObject>("LevelInfoPanel"));
                }
                uiDisplay.transform.SetParent(canvas.transform);
                uiDisplay.transform.SetAsFirstSibling(); // Put the LevelInfoPanel behind EndScreen in the UI
                uiDisplay.transform.localPosition = Vector3.zero;
                uiTime = uiDisplay.transform.Find("LevelInfoContainer/InfoDisplay/Time").gameObject;
                uiScore = uiDisplay.transform.Find("LevelInfoContainer/InfoDisplay/Score").gameObject;
                uiRequired = uiDisplay.transform.Find("LevelInfoContainer/InfoDisplay/Requirements").gameObject;
                uiName = uiDisplay.transform.Find("LevelInfoContainer/LevelName").gameObject;
                levelInfoPanel = uiDisplay.GetComponent<LevelInfoPanel>();
                
                // Hides the panel at start. point is still null here, so ToggleVisibility skips
                // the leaderboard code. door is also null, so the panel is set inactive.
                ToggleVisibility(false);
            }
            else
            {
                Debug.LogError("LevelInfoDisplay expected a Canvas element to attach itself to, but none was found.");
            }
        }
    }

    public void SetEndPoint(EndPoint endPoint)
    {
        Debug.Log("Set end point: " + endPoint.name + ", targeting " + endPoint.NextLevelTarget.Name);
        if (uiDisplay == null)
            Debug.LogError("UIDisplay null");
        if (LevelInfoPanel.Singleton == null)
            Debug.LogError("LevelInfoPanel null");
        // These checks only log; execution continues whatever they find.
        if (uiDisplay != null && LevelInfoPanel.Singleton != null && uiDisplay.GetComponent<LevelInfoPanel>() != LevelInfoPanel.Singleton)
            Debug.LogError("LevelInfoPanel variables do not match: " + uiDisplay.name + " vs " + LevelInfoPanel.Singleton.name);

        point = endPoint;
        // GetComponentInParent also searches the end point's own object before its parents.
        door = endPoint.gameObject.GetComponentInParent<EndDoor>();

        if (door == null)
        {
            Debug.LogWarning("Expected EndPoint to have an accompanying EndDoor. Make sure the EndPoint has an EndDoor on its parent game object.");
        }

        SceneNode scene = point.NextLevel;
        // Cached here so UpdateData does not have to walk the hub's end points again.
        nextLevelIsMainHub = NextLevelIsMainHub();

        if (scene.levelData.type == SceneNode.LevelType.Hub)
        {
            // For a hub target, totalBirds adds the collectibird counts of every valid end point
            // scene, whatever its type. birdsCollected counts only Level scenes that have saved
            // data, each capped at that level's total. For example, levels of 5 and 3 birds with
            // saved counts 7 and 1 give 5 + 1 = 6 of 8. For a non-hub target both values keep
            // whatever they held before.
            totalBirds = scene.EndPoints.Values.Where(x => x.scene.IsValid).Sum(x => LevelManager.Instance.GetNode(x.scene).levelData.collectibirds);
            birdsCollected = scene.EndPoints.Values.Where(x => x.scene.IsValid).Sum(x =>
            {
                return PlayerPip.Instance.data.perLevelData.ContainsKey(x.scene)
                    && LevelManager.Instance.GetNode(x.scene).levelData.type == SceneNode.LevelType.Level
                    ? Math.Min(PlayerPip.Instance.data.perLevelData[x.scene].collectibirds, LevelManager.Instance.GetNode(x.scene).levelData.collectibirds) : 0;
            });
        }
    }

    /// <summary>
    /// A hub counts as the main hub when none of its valid end points leads to a Level. Invalid
    /// scenes are skipped, so a hub with no valid end points also counts.
    /// </summary>
    private bool NextLevelIsMainHub()
    {
        SceneNode scene = point.NextLevel;

        if (scene.levelData.type != SceneNode.LevelType.Hub)
        {
            return false;
        }

        foreach (SceneNode.EndPointDestination endPoint in scene.levelData.endPoints.Values)
        {
            if (endPoint.scene.IsValid)
            {
                if (LevelManager.Instance.GetNode(endPoint.scene).levelData.type == SceneNode.LevelType.Level)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public void UpdateData()
    {
        if (point == null) {
            Debug.LogError("Expected LevelInfoDisplay to have access to its EndPoint. Make sure SetEndPoint is called before trying to UpdateData.");
            return;
        }
        
        SceneNode scene = point.NextLevel;

        // Everything is hidden first, so each branch below switches on only the parts it fills.
        uiScore.SetActive(false);
        uiTime.SetActive(false);
        uiRequired.SetActive(false);
        levelInfoPanel.TogglePanelBackground(false);

        // The main hub shows only its name, or "-LOCKED-" while the door's exit condition is
        // false.
        if (nextLevelIsMainHub)
        {
            levelInfoPanel.TogglePanelBackground(false);
            if(door.ExitCondition)
                LocalizationManager.Singleton.SetText(uiName.GetComponent<Text>(), scene.LevelName);
            else
                uiName.GetComponent<Text>().text = "-LOCKED-";
            return;
        }

        PlayerPip.LevelData data;

        // The branch is chosen by the door's target node type, but the data is read for
        // point.NextLevel. The score is capped, so saved 12 of a 10-bird level shows "10/10"; a
        // level with no birds shows an empty score.
        if (door.TargetNode.levelData.type == SceneNode.LevelType.Level)
        {
            data = PlayerPip.Instance.data.perLevelData[scene.scene];
            LocalizationManager.Singleton.SetText(uiName.GetComponent<Text>(), scene.LevelName);
            uiScore.GetComponentInChildren<Text>().text = scene.NumberOfCollectibirds == 0
                ? string.Empty
                : Math.Min(LevelManager.Instance.GetNode(scene.scene).levelData.collectibirds, data.collectibirds) + "/" + scene.NumberOfCollectibirds;
            uiTime.GetComponentInChildren<Text>().text = data.FormattedCompletionTime;
            levelInfoPanel.TogglePanelBackground(true);
            uiTime.SetActive(true);
            uiScore.SetActive(true);
        }
        else
        {
            // Door types not matched below leave every part hidden and the name unchanged.
            switch (door.type)
            {
                case EndDoor.DoorType.Null:
                    Debug.LogError("Door type is Null: " + door.name + "; " + door.EndPoint.name);
                    break;
                case EndDoor.DoorType.LevelEntrance:
                    data = PlayerPip.Instance.data.perLevelData[scene.scene];
                    LocalizationManager.Singleton.SetText(uiName.GetComponent<Text>(), scene.LevelName);
                    uiScore.GetComponentInChildren<Text>().text = scene.NumberOfCollectibirds == 0
                        ? string.Empty
                        : Math.Min(LevelManager.Instance.GetNode(scene.scene).levelData.collectibirds, data.collectibirds) + "/" + scene.NumberOfCollectibirds;
                    uiTime.GetComponentInChildren<Text>().text = data.FormattedCompletionTime;
                    levelInfoPanel.TogglePanelBackground(true);
                    uiTime.SetActive(true);
                    uiScore.SetActive(true);
                    break;
                // An exit shows the current run's live values: the running bird total and the
                // player's frame counter, not saved data.
                case EndDoor.DoorType.LevelExit:
                    SceneNode levelNode = PlayerPip.Instance.currentNode;

                    LocalizationManager.Singleton.SetText(uiName.GetComponent<Text>(), levelNode.LevelName);
                    uiScore.GetComponentInChildren<Text>().text = levelNode.NumberOfCollectibirds == 0 
                        ? string.Empty
                        : Collectibird.Total + "/" + levelNode.NumberOfCollectibirds;
                    uiTime.GetComponentInChildren<Text>().text = Utils.FormatFrameTime(MasterController.GetPlayer().framesInLevel);
                    levelInfoPanel.TogglePanelBackground(true);
                    uiTime.SetActive(true);
                    uiScore.SetActive(true);
                    break;
                // Hub doors show their name or "-LOCKED-". The requirement line appears only when
                // the hub counts from SetEndPoint found birds.
                case EndDoor.DoorType.SubHub:
                    if (door.ExitCondition)
                        LocalizationManager.Singleton.SetText(uiName.GetComponent<Text>(), scene.LevelName);
                    else
                        uiName.GetComponent<Text>().text = "-LOCKED-";
                    if (totalBirds > 0)
                    {
                        uiRequired.GetComponentInChildren<Text>().text = birdsCollected + "/" + totalBirds;
                        levelInfoPanel.TogglePanelBackground(true);
                        uiRequired.SetActive(true);
                    }
                    break;
                case EndDoor.DoorType.HubExit:
                    if (door.ExitCondition)
                        LocalizationManager.Singleton.SetText(uiName.GetComponent<Text>(), scene.LevelName);
                    else
                        uiName.GetComponent<Text>().text = "-LOCKED-";
                    if (totalBirds > 0)
                    {
                        uiRequired.GetComponentInChildren<Text>().text = birdsCollected + "/" + totalBirds;
                        levelInfoPanel.TogglePanelBackground(true);
                        uiRequired.SetActive(true);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// hasReplay matters only in local replay mode.
    /// </summary>
    public void ToggleVisibility(bool val, bool hasReplay = false)
    {
		// Highscore and leaderboard updates need both the panel from Awake and an end point from
		// SetEndPoint.
		if (levelInfoPanel != null && point != null)
		{
            if(LeaderBoard.localReplayMode)
            {
                // In this mode the highscore is shown only when a replay exists
                levelInfoPanel.ToggleHighscoreVisibility(hasReplay);
            }
            else
            {
                levelInfoPanel.ToggleHighscoreVisibility(point.NextLevel.HasLeaderboard);
            }
            LeaderBoard.UpdateLevel(point.NextLevel);
        }
        // Showing the panel resets its buttons. Hiding it also hides the leaderboard, when one
        // exists and a point has shown it (not in Awake, while the level's input does not exist yet).
        if (val == true)
            levelInfoPanel.UpdateButtons(false);
        else if (LeaderBoard.Singleton && point != null)
            LeaderBoard.Singleton.ToggleVisible(false);
        // Without a door the panel stays hidden even when val is true.
        uiDisplay.SetActive(val && door != null);
    }
}
