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

    public static IEnumerable<FlowShaderProcessor> AllFlows
    {
        get
        {
            throw new NotImplementedException("Pause menu and settings");
        }
    }

    /// <summary>
    /// Wipes what the flow layers have drawn (on respawn). Their images live on the GPU, which the
    /// engine stand-in does not simulate, so no state is left here to clear.
    /// </summary>
    public static void ClearAllFlowLayers()
    {
    }
}
