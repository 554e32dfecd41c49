/*
 * On pointer enter, makes this object the EventSystem selection so hover and keyboard or gamepad
 * focus match. It skips this when its Selectable is not interactable or MenuInputManager reports
 * Locked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace ValviRio.KingsBird.UI 
{
    public class SelectOnHover : MonoBehaviour, IPointerEnterHandler
    {
        public void OnPointerEnter( PointerEventData eventData )
        {
            Selectable sel = GetComponent<Selectable>();
            if(sel == null || sel.interactable)
            {
                if(!MenuInputManager.Instance.Locked)
                {
                    EventSystem.current.SetSelectedGameObject(gameObject);
                }
            }
        }
    }
}
