/*
 * Hook interface whose OnSelect method receives the UIMenu being selected.
 */
namespace ValviRio.KingsBird.UI.Interfaces
{
    public interface IUIMenuOnSelect
    {
        void OnSelect(UIMenu menu);
    }
}
