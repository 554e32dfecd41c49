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

    void OnDestroy()
    {
        flows.Remove(this);
    }

    /// <summary>
    /// Wipes what the flow layers have drawn (on respawn). Their images live on the GPU, which the
    /// engine stand-in does not simulate, so no state is left here to clear.
    /// </summary>
    public static void ClearAllFlowLayers()
    {
    }
}
