/*
 * Recolors every scene layer from the material colors captured at activation toward a LayerManager
 * gradient ramp, using each layer's two gradient times for its Main and Secondary colors. Progress
 * either steps by a fixed rate per fixed step (timer activation, or finishing after the player
 * leaves a trigger zone) or is read from how far the player has moved toward the end trigger.
 * Checkpoints record a ramp that LoadCheckpoint replays, and the triggers kept from the last
 * trigger activation let ActivateFromDeath rerun it. Restart clears this state.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class ColorChangeManager : PlayObject , ICheckpointReceiver
{
    public static ColorChangeManager instance;
    /// <summary>
    /// Progress per fixed step: from 0, reaching 1 takes 200 steps.
    /// </summary>
    public const float baseChangeSpeed = 0.005f;
    public Gradient gradient;
    public bool activated;
    /// <summary>
    /// Signed rate; negative runs the blend back toward the start colors.
    /// </summary>
    public float lerpChange;
    public Material razerMat;
    public Material razerMatFly;
    public bool playerInZone;
    public UniqueMaterialHelper[] uniqueMats;
    private LayerManager layerMan;
    private float lerpTime;
    private Dictionary<Layer, Material> materialDictionary = new Dictionary<Layer, Material>();
    private Dictionary<Layer, Color> startColors = new Dictionary<Layer, Color>();
    private Dictionary<Layer, Color> startColors2 = new Dictionary<Layer, Color>();
    private ColorChangeTrigger start;
    private ColorChangeTrigger end;
    private bool changeOverTime;
    private Transform player;
    private float triggerDistance;
    private bool finishing;
    private Vector3 playerStart;
    private ColorChange colorChange;

    /// <summary>
    /// Ramp saved at a checkpoint; 0 makes LoadCheckpoint replay the last trigger activation
    /// instead of a timer.
    /// </summary>
    private int checkpointRamp;

    void Start()
    {
        instance = this;
        layerMan = LayerManager.Manager;
        player = MasterController.GetPlayer().transform;
        uniqueMats = Object.FindObjectsOfType<UniqueMaterialHelper>();
    }

    public void Restart() {
        materialDictionary = new Dictionary<Layer, Material>();
        startColors = new Dictionary<Layer, Color>();
        startColors2 = new Dictionary<Layer, Color>();
        activated = false;
        lerpChange = 0f;
        lerpTime = 0;
        start = null;
        end = null;
        changeOverTime = false;
        triggerDistance = 0;
        finishing = false;
        playerStart = Vector3.zero;
        colorChange = null;
        checkpointRamp = 0;
    }

    public void SaveCheckpoint(Checkpoint checkpoint, Player other) {
        if (checkpoint != null) {
            this.checkpointRamp = checkpoint.colorRamp;
        }
    }

    public void OverrideCheckpointRamp(int ramp) {
        this.checkpointRamp = ramp;
    }

    public void LoadCheckpoint() {
        // Skips negative ramps, ramps above the gradient count, and any load when exactly one
        // gradient exists.
        if (checkpointRamp < 0 || checkpointRamp > LayerManager.Manager.Gradients.Count || LayerManager.Manager.Gradients.Count == 1) {
            return;
        }

        if (checkpointRamp != 0) {
            Debug.Log("Activating With Timer");
            // Speed 100 makes the rate 0.5, so the blend finishes in two fixed steps.
            ActivateWithTimer(checkpointRamp, 100);
        } else {
            ActivateFromDeath();
        }
    }

    public override void Collide<T>(T other)
    {
        Collide(other, this);
    }

    void FillMaterialDictionary()
    {
        materialDictionary = new Dictionary<Layer, Material>();
        foreach (Layer layer in LayerManager.Manager.Layers)
        {
            materialDictionary.Add(layer, layer.Material);
        }
    }

    float GetPlayerLerpTime()
    {
        Vector3 playerVec = (Vector2)player.position;
        Vector3 startPoint = playerStart;
        Vector3 endPoint = end.transform.position;
        // Projects the player's offset from the activation point onto the line toward the end
        // trigger; the projected length over the trigger distance is the progress, e.g. activation
        // at (0,0), end at (10,0), triggers 10 apart and player at (4,3) give 0.4.
        Vector3 projection = Vector3.Project(startPoint - playerVec, startPoint - endPoint);
        projection = projection + startPoint;
        return Vector2.Distance(projection, startPoint) / triggerDistance;
    }

    protected override void OnFixedUpdate()
    {
        if (activated)
        {
            if (changeOverTime || finishing) {
                lerpTime += lerpChange;
            } else {
                lerpTime = GetPlayerLerpTime();
            }
            if (lerpTime >= 1) {
                lerpTime = 1;
                // Only rate-driven runs stop at either end; a player-driven blend stays active and
                // just clamps, so walking back reverses it.
                if (finishing || changeOverTime) {
                    activated = false;
                    finishing = false;
                }
            } else if (lerpTime <= 0) {
                lerpTime = 0;
                if (finishing || changeOverTime) {
                    activated = false;
                    finishing = false;
                }
            }
            foreach (Layer layer in materialDictionary.Keys)
            {
                if (startColors.ContainsKey(layer) && startColors2.ContainsKey(layer))
                {
                    Color col = startColors[layer];
                    // Main blends toward the gradient at gradientTimes[0], Secondary toward
                    // gradientTimes[1].
                    Color newCol = gradient.Evaluate(layer.gradientTimes[0]);
                    Color c1 = Color.Lerp(col, newCol, lerpTime);
                    col = startColors2[layer];
                    newCol = gradient.Evaluate(layer.gradientTimes[1]);
                    Color c2 = Color.Lerp(col, newCol, lerpTime);
                    layer.Main = c1;
                    layer.Secondary = c2;
                }
            }
            for (int i = 0; i < uniqueMats.Length; i++) {
                uniqueMats[i].UpdateMyColor();
            }
        }
    }

    public void LeaveZone(ColorChangeTrigger trigger)
    {
        if (!activated)
            return;
        // Acts only once the player is in none of the current group's zones; leaving through the
        // start trigger runs the blend back to 0, any other trigger forward to 1.
        if (!colorChange.playerInZone)
        {
            if(trigger.Equals(start))
            {
                lerpChange = -baseChangeSpeed;
            }
            else
            {
                lerpChange = baseChangeSpeed;
            }
            finishing = true;
        }
    }

    private void PrepareForActivation()
    {
        // Filled lazily, so after Restart clears it the next activation rebuilds it from the
        // current layers.
        if (materialDictionary == null || materialDictionary.Count == 0)
        {
            FillMaterialDictionary();
        }
        if (layerMan == null)
            layerMan = LayerManager.Manager;
    }

    public void ActivateWithTimer(int newRamp, float speed)
    {
        PrepareForActivation();
        // Asking for the ramp already shown does nothing.
        if (layerMan.currentRamp == newRamp) {
            return;
        }
        finishing = false;
        changeOverTime = true;
        lerpChange = baseChangeSpeed * speed;
        Activate(newRamp, true);
    }

    public void ActivateFromTrigger(ColorChangeTrigger start, ColorChangeTrigger end, ColorChange colorChange)
    {
        // A change already running and not finishing blocks a new trigger activation.
        if (activated && !finishing)
            return;
        PrepareForActivation();
        this.colorChange = colorChange;
        this.start = start;
        this.end = end;
        changeOverTime = false;
        triggerDistance = Vector2.Distance(start.transform.position, end.transform.position);
        Activate(end.newRamp, true);
    }

    public void ActivateFromDeath()
    {
        // Needs triggers from an earlier ActivateFromTrigger; passing false keeps the earlier
        // activation point, so progress is measured from the same place.
        if (start == null || end == null)
            return;
        PrepareForActivation();
        changeOverTime = false;
        triggerDistance = Vector2.Distance(start.transform.position, end.transform.position);
        Activate(end.newRamp, false);
    }

    void Activate(int newRamp, bool restartPlayer)
    {
        layerMan.currentRamp = newRamp;
        activated = true;
        lerpTime = 0;
        List<Gradient> gradients = layerMan.Gradients;
        // Ramps are 1-based: ramp 1 uses Gradients[0].
        if (!(newRamp <= 0 || newRamp > gradients.Count))
        {
            gradient = gradients[newRamp - 1];
            FillStartColors();
            if (restartPlayer) {
                playerStart = (Vector2)player.position;
                Debug.Log("Setting player start");
            }
        }
        else
        {
            Debug.LogError("Invalid newRamp value");
        }
    }

    void FillStartColors()
    {
        startColors = new Dictionary<Layer, Color>();
        startColors2 = new Dictionary<Layer, Color>();
        foreach (Layer layer in materialDictionary.Keys)
        {
            Material mat = materialDictionary[layer];
            // Read from the materials at activation, so a new blend starts from whatever is
            // currently shown; a missing property gives white.
            startColors.Add(layer, mat.HasProperty("_MainColor") ? mat.GetColor("_MainColor") : Color.white);
            startColors2.Add(layer, mat.HasProperty("_SecondaryColor") ? mat.GetColor("_SecondaryColor") : Color.white);
        }
    }
}
