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

    public static void ClearAllFlowLayers()
    {
        throw new NotImplementedException("Pause menu and settings");
    }
}
