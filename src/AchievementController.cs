/*
 * Triggers achievements when a level finishes, judged from the saved per-level data. For a level
 * whose kingdom is in the table, it triggers one achievement when every level of that kingdom is
 * completed, and another when each has at least its level data's spirit-bird count saved. Then it
 * triggers the all-birds achievement when that holds across every level.
 */
using System.Collections.Generic;
using System.Linq;
using ValviRio.KingsBird.Achievements;

/// <summary>
/// Achievements earned by finishing levels: a kingdom's levels all completed, and all of its spirit
/// birds (or all of the game's) kept in the save.
/// </summary>
public class AchievementController
{
    public static AchievementController Instance { get; } = new AchievementController();

    /// <summary>
    /// Keyed by the name Kingdom() returns; index 0 is the completion achievement, index 1 the
    /// spirit-bird one.
    /// </summary>
    private static readonly Dictionary<string, EAchievement[]> kingdoms = new Dictionary<string, EAchievement[]>
    {
        { "Forest", new[] { EAchievement.FOREST_KINGDOM_COMPLETE, EAchievement.FOREST_SPIRIT_BIRDS } },
        { "Water", new[] { EAchievement.LAKE_KINGDOM_COMPLETE, EAchievement.LAKE_SPIRIT_BIRDS } },
        { "Flying", new[] { EAchievement.SKY_KINGDOM_COMPLETE, EAchievement.SKY_SPIRIT_BIRDS } },
    };

    public void FinishLevel(SceneNode node, int frames)
    {
        var data = PlayerPip.Instance.data.perLevelData;
        var levels = LevelManager.Instance.GetNodes.Where(x => x.IsLevel).ToList();
        // A level counts when its saved count reaches the level data's count, so a higher saved
        // count also passes.
        bool allBirds(IEnumerable<SceneNode> nodes) => nodes.All(x => data[x.scene].collectibirds >= x.levelData.collectibirds);

        EAchievement[] kingdom;
        if (node.IsLevel && kingdoms.TryGetValue(node.Kingdom(), out kingdom))
        {
            var inKingdom = levels.Where(x => x.Kingdom() == node.Kingdom()).ToList();
            if (inKingdom.All(x => data[x.scene].completed))
            {
                Achievements.Trigger(kingdom[0]);
            }
            if (allBirds(inKingdom))
            {
                Achievements.Trigger(kingdom[1]);
            }
        }
        // This check does not depend on the kingdom table, so it also runs for levels of kingdoms
        // missing from it.
        if (node.IsLevel && allBirds(levels))
        {
            Achievements.Trigger(EAchievement.ALL_SPIRIT_BIRDS);
        }
    }
}
