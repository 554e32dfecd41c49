namespace ValviRio.KingsBird.UI
{
    /// <summary>
    /// Object that is supposed to align the bar with its' correct amount.
    /// </summary>
    public interface IAlignmentBar
    {
        /// <summary>
        /// Returns the sizeDelta required for use in its' parent.
        /// </summary>
        float Position(Direction direction);
    }
}
