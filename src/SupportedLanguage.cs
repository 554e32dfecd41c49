/// <summary>
/// Languages supported by this game
/// </summary>
public enum SupportedLanguage
{
    /// <summary>
    /// Implicit values run from 0 to 5; reordering changes each member's number.
    /// </summary>
    English,
    Spanish,
    French,
    Russian,
    German,
    Chinese
}
