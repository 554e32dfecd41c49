namespace ValviRio.KingsBird.Achievements
{
    public static class Achievements
    {
        private static readonly IAchievementHandler handler = new LocalAchievementHandler();

        /// <summary>
        /// True when the platform took the achievement and holds it as set.
        /// </summary>
        public static bool Trigger(EAchievement achievement)
        {
            return handler.IsReady && handler.Trigger(achievement) && handler.IsSet(achievement);
        }
    }
}
