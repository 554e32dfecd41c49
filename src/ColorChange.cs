/*
 * Collects the ColorChangeZone components on its immediate children, points each back here, and on
 * request reports to the manager whether any of them contains the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorChange : MonoBehaviour
{
    [HideInInspector]
    public bool playerInZone;
    private List<ColorChangeZone> zones;

    void Start() {
        zones = new List<ColorChangeZone>();
        for(int i = 0; i < transform.childCount; i++)
        {
            ColorChangeZone zone = transform.GetChild(i).GetComponent<ColorChangeZone>();
            if (zone != null)
            {
                zones.Add(zone);
                zone.colorChange = this;
            }
        }
    }

    public void UpdatePlayerInZone()
    {
        // Starts false, so an empty zone list reports no player.
        playerInZone = false;
        foreach (ColorChangeZone zone in zones)
        {
            if (zone.containsPlayer)
            {
                playerInZone = true;
                break;
            }
        }
        ColorChangeManager.instance.playerInZone = playerInZone;
    }
}
