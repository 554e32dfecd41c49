/*
 * Keeps a scrollbar's navigation off until it reaches value 0 or less, and then lets Down move to
 * the back button.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsScrollbar : MonoBehaviour
{
    public Scrollbar bar;
    public Navigation currNav;
    public Button back;

    // Use this for initialization
    void Start()
    {
        bar = gameObject.GetComponent<Scrollbar>();
        bar.value = 1;
        currNav.mode = Navigation.Mode.None;
        bar.navigation = currNav;
    }

    public void ChangeNavIfZero()
    {
        if (bar.value <= 0) {
            currNav.mode = Navigation.Mode.Explicit;
            currNav.selectOnDown = back;
        }
        else {
            currNav.mode = Navigation.Mode.None;
        }
        // Navigation is a struct, so changes to currNav take effect only once it is assigned back
        // to the scrollbar.
        bar.navigation = currNav;
    }
}
