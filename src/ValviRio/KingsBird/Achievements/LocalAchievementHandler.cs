// Stand-in for the achievement platform, which the game names nowhere and no package provides: it
// keeps the achievements set in this run and reports each new one in the log.
using System.Collections.Generic;
using UnityEngine;

namespace ValviRio.KingsBird.Achievements
{
    public class LocalAchievementHandler : IAchievementHandler
    {
        private readonly HashSet<EAchievement> set = new HashSet<EAchievement>();

        public bool IsReady
        {
            get { return true; }
        }

        public string GetIdentifierForEnum(EAchievement id)
        {
            return id.ToString();
        }

        public bool Trigger(EAchievement id)
        {
            if (set.Add(id))
            {
                Debug.Log("Achievement: " + GetIdentifierForEnum(id));
            }
            return true;
        }

        public void Reset(EAchievement id)
        {
            set.Remove(id);
        }

        public bool IsSet(EAchievement id)
        {
            return set.Contains(id);
        }
    }
}
