using System;

public class AssistModeController
{
    public static AssistModeController Instance { get; } = new AssistModeController();

    public bool ResumeCheckpoints
    {
        get
        {
            throw new NotImplementedException("Level flow and save slots");
        }
    }

    public bool AssistOn
    {
        get
        {
            throw new NotImplementedException("Level flow and save slots");
        }
    }
}
