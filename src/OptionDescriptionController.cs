/*
 * Shows a localized description for whichever UI element the event system has selected, updating
 * only when the selection changes. descriptionTitles and descriptionTexts are parallel lists
 * matched by index against the selected object's name, and the first match wins. With no match or
 * no selection, the description box is hidden and its text cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionDescriptionController : MonoBehaviour
{
    public UnityEngine.UI.Text descriptionText;
    public List<string> descriptionTitles, descriptionTexts;

    GameObject lastSelected;

    void Update ()
    {
        GameObject selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

        if (lastSelected != selected)
        {
            Debug.Log ("new selected: " + (selected != null ? selected.name : "none"));
            if (selected != null && descriptionTitles.Contains (selected.name))
            {
                descriptionText.transform.parent.gameObject.SetActive (true);
                LocalizationManager.Singleton.SetText (descriptionText, descriptionTexts[descriptionTitles.IndexOf (selected.name)]);
            }
            else
            {
                descriptionText.transform.parent.gameObject.SetActive (false);
                descriptionText.text = string.Empty;
            }
            lastSelected = selected;
        }
    }
}
