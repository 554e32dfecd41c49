using UnityEngine;

namespace Host
{
    /// <summary>
    /// The hubs of the level flow, rooms like the levels (FlowLevels.Room). Forest_0_Grove, the first
    /// scene of the game: the start point and, from the left, the doors to Forest_1_Canopy,
    /// Forest_2_Roots and the hub Forest_3_Summit, which opens once a level is completed.
    /// Forest_3_Summit: the start point and one door back to the Grove, where the bird arrives.
    /// </summary>
    public static class Hub
    {
        public const string Grove = "Forest_0_Grove";
        public const string Summit = "Forest_3_Summit";

        public static readonly float[] Doors = { -128, 384, 896 };

        public static void Register()
        {
            EngineHost.RegisterScene(Grove, BuildGrove);
            EngineHost.RegisterScene(Summit, BuildSummit);
        }

        static void BuildGrove()
        {
            FlowLevels.Room();
            FlowLevels.Door("CanopyDoor", "ToCanopy", Doors[0], FlowLevels.Canopy);
            FlowLevels.Door("RootsDoor", "ToRoots", Doors[1], FlowLevels.Roots);
            FlowLevels.Door("SummitDoor", "ToSummit", Doors[2], Summit);
        }

        static void BuildSummit()
        {
            FlowLevels.Room();
            FlowLevels.Door("GroveDoor", "ToGrove", 0, Grove);
        }
    }
}
