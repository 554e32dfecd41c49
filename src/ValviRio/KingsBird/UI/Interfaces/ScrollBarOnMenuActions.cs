/*
 * Hides every highlight of the owning menu while this element is selected; on deselect it shows
 * them again and snaps them to their positions.
 */
using UnityEngine;

namespace ValviRio.KingsBird.UI.Interfaces
{
    public class ScrollBarOnMenuActions : MonoBehaviour, IUIMenuOnSelect, IUIMenuOnDeselect
    {
        public void OnDeselect(UIMenu menu)
        {
            foreach (var p in menu.highlightPrefabs)
            {
                p.gameObject.SetActive(true);
            }
            menu.SnapHighlightsToPosition();
        }

        public void OnSelect(UIMenu menu)
        {
            foreach (var p in menu.highlightPrefabs)
            {
                p.gameObject.SetActive(false);
            }
        }
    }
}
