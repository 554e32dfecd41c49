/*
 * Ends the credits when a recent Confirm press is caught, stopping all sounds and moving the
 * EndPoint on with −1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsController : MonoBehaviour
{
    private void FixedUpdate()
    {
        if (MenuInputManager.Instance.IsPressedRecent(MenuInputManager.Key.Confirm) && MenuInputManager.Instance.Catch(MenuInputManager.Key.Confirm))
        {
            AudioPool.StopAllSounds(2);
            FindObjectOfType<EndPoint>().GoToNext(-1);
        }
    }
}
