namespace ValviRio.KingsBird.Achievements
{
    /// <summary>
    /// Achievement identities; the handler maps each value to a platform identifier via
    /// GetIdentifierForEnum, so renaming or reordering values can change stored ids.
    /// </summary>
    public enum EAchievement
    {
        FOREST_KINGDOM_COMPLETE,    //Beat the forest kingdom.
        LAKE_KINGDOM_COMPLETE,      //Beat the lake kingdom.
        SKY_KINGDOM_COMPLETE,       //Beat the sky kingdom.
        FALLEN_KINGDOM_COMPLETE,    //Beat the fallen kingdom.
        WIN_BATTLE,                 //Win the battle between kings.
        ENDING_CHOICE_PEACE,        //Select the peaceful ending.
        ENDING_CHOICE_FREEDOM,      //Select the hope for freedom ending.
        FOREST_SPIRIT_BIRDS,        //Collect all crow birds in forest
        LAKE_SPIRIT_BIRDS,          //Collect all crow birds in lake
        SKY_SPIRIT_BIRDS,           //Collect all crow birds in sky
        ALL_SPIRIT_BIRDS,           //Collect all crow birds
        PURPLETREE,                 //Approach the Purple tree
        ESCAPE_ARTIST               //Exit fallen kingdom without returning or talking to the Warrior Queen. [SECRET]
    }

    public interface IAchievementHandler
    {
        /// <summary>
        /// Check before Trigger or IsSet; calls made while not ready may not reach the backing
        /// store.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Returns the identifier string the backend uses for the given achievement.
        /// </summary>
        string GetIdentifierForEnum(EAchievement id);

        // Trigger an achievement. Typically success should be && with IsSet. Returns true is achievement triggered. 
        bool Trigger(EAchievement id);

        /// <summary>
        /// Reset an achievement. ONLY USE THIS IN THE EDITOR/FOR DEBUGGING.
        /// </summary>
        void Reset(EAchievement id);

        /// <summary>
        /// Returns if the achievement has been set.
        /// </summary>
        /// <returns>Returns true if the achievement has been set, or false if it is still not set.</returns>
        bool IsSet(EAchievement id);
    }
}
