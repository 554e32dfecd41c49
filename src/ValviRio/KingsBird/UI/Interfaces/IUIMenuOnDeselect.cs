/*
 * Hook interface whose OnDeselect method receives the UIMenu being deselected.
 */
namespace ValviRio.KingsBird.UI.Interfaces
{
    public interface IUIMenuOnDeselect
    {
        void OnDeselect(UIMenu menu);
    }
}
