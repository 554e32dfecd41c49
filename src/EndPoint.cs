using System;
using UnityEngine;

/// <summary>
/// A door's point in a scene: the player leaves through it, and arrives at it from the scene it
/// leads to. Touching it shows the door's info panel; Interact goes through (a level's exit goes at
/// once, an instant point on touch and without results). Going through finishes the scene in the
/// save, shows a level's results until Confirm, and fades to the next scene.
/// </summary>
[RequireComponent(typeof(LevelInfoDisplay))]
public class EndPoint : BoxObject, ICollidesWith<Player>, INotCollidesWith<Player>
{
    /// <summary>
    /// The end point whose results panel is showing.
    /// </summary>
    public static EndPoint endOfLevelEndPoint;

    public SceneReference nextLevel;

    public bool instantTransition;

    /// <summary>
    /// Set on the point the player has just arrived at, until the player leaves it.
    /// </summary>
    public bool suppressInstant;

    private LevelInfoDisplay display;
    private bool showing;
    private bool leaving;
    private int delayFrames;
    private int transitionIn = -1;

    public SceneReference NextLevelTarget => nextLevel;

    public SceneNode NextLevel => LevelManager.Instance.GetNode(nextLevel);

    public SceneNode.StringVector2Pair Self => new SceneNode.StringVector2Pair(name, transform.position);

    protected override void OnAwake()
    {
        display = GetComponent<LevelInfoDisplay>();
    }

    /// <summary>
    /// Confirm on the results panel: go on to the next scene.
    /// </summary>
    public static void LevelInfoAction()
    {
        EndPoint point = endOfLevelEndPoint;
        endOfLevelEndPoint = null;
        // Hiding the panel hands the player back its controls, so it is locked again for the fade.
        point.ShowPanel(false);
        MasterController.GetPlayer().TogglePlayerLock(true);
        point.transitionIn = point.delayFrames;
    }

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, EndPoint>(other, this);
    }

    public void CollisionAction(Player other)
    {
        // Instant points and the exits of levels go on touch, but not under the player just
        // arrived at them.
        bool onTouch = instantTransition || !PlayerPip.Instance.currentNode.IsHub;
        if (leaving || other.Hidden || onTouch && suppressInstant)
        {
            return;
        }
        EndDoor door = GetComponentInParent<EndDoor>();
        bool enter = onTouch || other.Input.IsPressedRecent(InputManager.Key.Interact) && other.Input.Catch(InputManager.Key.Interact);
        if (enter && (door == null || door.ExitCondition))
        {
            GoToNext(-1, !instantTransition);
        }
        else if (!showing)
        {
            ShowPanel(true);
        }
    }

    public void NotCollisionAction(Player other)
    {
        suppressInstant = false;
        if (showing && !leaving)
        {
            ShowPanel(false);
        }
    }

    /// <summary>
    /// Leaves for the next scene: the scene is finished in the save; a level shows its results
    /// first when showResults is set; the fade starts delay frames later (-1: at once).
    /// </summary>
    public void GoToNext(int delay = -1, bool showResults = true)
    {
        if (leaving)
        {
            return;
        }
        leaving = true;
        delayFrames = Math.Max(delay, 0);
        bool results = showResults && PlayerPip.Instance.currentNode.IsLevel;
        if (showing && !results)
        {
            ShowPanel(false);
        }
        Player player = MasterController.GetPlayer();
        player.TogglePlayerLock(true);
        if (results)
        {
            endOfLevelEndPoint = this;
            ShowPanel(true);
        }
        else
        {
            transitionIn = delayFrames;
        }
        Debug.Log("Leave " + PlayerPip.Instance.currentNode.LevelName + " through " + name + " for " + nextLevel.Name);
        PlayerPip.Instance.FinishLevel(player, this);
    }

    private void ShowPanel(bool show)
    {
        showing = show;
        if (show)
        {
            display.SetEndPoint(this);
            display.UpdateData();
        }
        display.ToggleVisibility(show);
    }

    protected override void OnUpdate()
    {
        if (transitionIn > 0)
        {
            transitionIn--;
        }
        else if (transitionIn == 0)
        {
            transitionIn = -1;
            FadeLoader.fl.FadeForLevelTransition(true, nextLevel, instantTransition);
        }
    }

    protected override void OnDestroyExtra()
    {
        if (endOfLevelEndPoint == this)
        {
            endOfLevelEndPoint = null;
        }
    }
}
