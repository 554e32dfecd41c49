using System;

namespace ValviRio.KingsBird.Achievements
{
    public static class Achievements
    {
        public static bool Trigger(EAchievement achievement)
        {
            throw new NotImplementedException("Cutscenes, ending, credits");
        }
    }
}
