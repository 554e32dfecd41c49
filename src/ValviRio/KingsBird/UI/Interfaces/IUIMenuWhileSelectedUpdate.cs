/*
 * Hook interface whose OnUpdate method receives the UIMenu while it stays selected.
 */
namespace ValviRio.KingsBird.UI.Interfaces
{
    public interface IUIMenuWhileSelectedUpdate
    {
        void OnUpdate(UIMenu menu);
    }
}
