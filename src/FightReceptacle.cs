using System;
using UnityEngine;

public class FightReceptacle : Receptacle
{
    public bool Available { get; protected set; }

    public void UseForPhaseTwo(Player player)
    {
        throw new NotImplementedException("Boss fight");
    }

    public void BossActivate(Player player, BossfightController boss)
    {
        throw new NotImplementedException("Boss fight");
    }

    public void BossDeactivate()
    {
        throw new NotImplementedException("Boss fight");
    }
}
