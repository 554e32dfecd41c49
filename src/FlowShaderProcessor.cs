using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simulated flow effect layer with a shared quality level.
/// </summary>
public class FlowShaderProcessor : MonoBehaviour
{
    public static float AllQuality { get; set; }

    public static bool AllAutoAdjust;

    public int skipCount;

    static readonly List<FlowShaderProcessor> flows = new List<FlowShaderProcessor>();

    /// <summary>
    /// The live flow layers, active or not: each is listed from its Awake to its OnDestroy.
    /// </summary>
    public static IEnumerable<FlowShaderProcessor> AllFlows
    {
        get
        {
            return flows.ToArray();
        }
    }

    void Awake()
    {
        flows.Add(this);
    }

    /// <summary>
    /// The layer's simulation field, at its camera's size divided by AllQuality, that its renderer
    /// shows; and the steps simulated into it since it was last cleared.
    /// </summary>
    [NonSerialized]
    public RenderTexture field;
    [NonSerialized]
    public int steps;

    private int frame;

    void Update()
    {
        // Only every skipCount-th frame is simulated.
        if (++frame % Math.Max(1, skipCount) != 0)
        {
            return;
        }
        Camera cam = Camera.main;
        float quality = Math.Max(1f, AllQuality);
        int width = (int)Math.Round(cam.pixelWidth / quality), height = (int)Math.Round(cam.pixelHeight / quality);
        // A new quality starts the simulation over at the new size.
        if (field == null || field.width != width || field.height != height)
        {
            Clear();
            field = new RenderTexture(width, height, 0, RenderTextureFormat.ARGBHalf) { name = "Flow_" + name };
            field.Create();
            GetComponent<Renderer>().material.mainTexture = field;
        }
        Graphics.Blit(field, field, GetComponent<Renderer>().material);
        steps++;
    }

    void Clear()
    {
        if (field != null)
        {
            Destroy(field);
        }
        field = null;
        steps = 0;
    }

    void OnDestroy()
    {
        flows.Remove(this);
        Clear();
    }

    /// <summary>
    /// Wipes what the flow layers have drawn (on respawn): each starts its simulation again.
    /// </summary>
    public static void ClearAllFlowLayers()
    {
        foreach (FlowShaderProcessor flow in FindObjectsOfType<FlowShaderProcessor>())
        {
            flow.Clear();
        }
    }
}
