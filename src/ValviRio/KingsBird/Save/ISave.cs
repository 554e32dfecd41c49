namespace ValviRio.KingsBird.Save
{
    /// <summary>
    /// A record saved with BinaryFormatter under the save folder.
    /// </summary>
    public interface ISave
    {
    }
}
