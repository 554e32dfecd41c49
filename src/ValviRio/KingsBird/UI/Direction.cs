namespace ValviRio.KingsBird.UI
{
    /// <summary>
    /// List of directions to be used to discern rotation in IAlignmentBar.
    /// </summary>
    public enum Direction
    {
        LeftToRight,
        RightToLeft,
        BottomToTop,
        TopToBottom
    }
}
