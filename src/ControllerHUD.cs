/*
 * Shows one controller's live state on screen. Each frame it reads the left-stick axes and several
 * raw button and trigger inputs, writes the stick values into two pairs of text labels, and turns
 * child HUD objects on while their input is held. Update relies on the child lookups cached in
 * Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ControllerHUD : MonoBehaviour
{
    /// <summary>
    /// Each X/Y label has a child label, found as child 0, that gets the same text.
    /// </summary>
    Text thumbTextX, thumbTextX2, thumbTextY, thumbTextY2;
    GameObject thumbstick, HUD_jump, HUD_x, HUD_y, HUD_rb, HUD_rt, HUD_lb, HUD_lt;

    public void Start()
    {
        Destroy(this.gameObject);

        thumbstick = transform.Find("Thumbstick").gameObject;
        HUD_jump = transform.Find("Jump").gameObject;
        HUD_x = transform.Find("X").gameObject;
        HUD_y = transform.Find("Y").gameObject;
        HUD_lt = transform.Find("LT").gameObject;
        HUD_lb = transform.Find("LB").gameObject;
        HUD_rt = transform.Find("RT").gameObject;
        HUD_rb = transform.Find("RB").gameObject;

        thumbTextX = transform.Find("Thumb_TextX").GetComponent<Text>();
        thumbTextX2 = thumbTextX.transform.GetChild(0).GetComponent<Text>();
        thumbTextY = transform.Find("Thumb_TextY").GetComponent<Text>();
        thumbTextY2 = thumbTextY.transform.GetChild(0).GetComponent<Text>();
    }

    void Update()
    {
        // The horizontal axis is negated, so its sign is flipped for both the display and the
        // angle.
        float stickX = Input.GetAxis("Axis1")*-1;
        float stickY = Input.GetAxis("Axis2");
        thumbTextX.text = stickX.ToString();
        thumbTextX2.text = stickX.ToString();
        thumbTextY.text = stickY.ToString();
        thumbTextY2.text = stickY.ToString();

        float deadzone = 0.1f;

        // The arrow shows only when an axis passes 0.1; for example, (0.05, -0.08) hides it.
        thumbstick.SetActive((Math.Abs(stickX) > deadzone || Math.Abs(stickY) > deadzone));
        // Stick (0, 1) gives Atan2 = 90 degrees, plus 90 = 180 degrees of Z rotation.
        float angle = Mathf.Atan2(stickY, stickX) * Mathf.Rad2Deg + 90;
        thumbstick.transform.rotation = Quaternion.Euler(0, 0, angle);

        // These are raw input names and are not looked up through GamepadManager's per-controller
        // tables.
        HUD_jump.SetActive(Input.GetButton("Button0"));
        HUD_x.SetActive(Input.GetButton("Button2"));
        HUD_y.SetActive(Input.GetButton("Button3"));
        HUD_rb.SetActive(Input.GetButton("Button5"));
        HUD_lb.SetActive(Input.GetButton("Button4"));

        // Triggers are read as axes, so they use the same 0.1 threshold.
        float trigger = Input.GetAxis("Axis10");
        HUD_rt.SetActive(trigger > deadzone);
        trigger = Input.GetAxis("Axis9");
        HUD_lt.SetActive(trigger > deadzone);
    }
}
