using System;

public class AchievementController
{
    public static AchievementController Instance { get; } = new AchievementController();

    public void FinishLevel(SceneNode node, int frames)
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }
}
