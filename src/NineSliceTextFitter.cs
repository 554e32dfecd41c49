/*
 * Sizes this object's Image to wrap a child Text every frame, in edit mode too, using the text's
 * preferred size plus a fixed padding. The three color setters tint text and image together,
 * either directly or through Utils.LinearLerp with a small factor on each assignment.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class NineSliceTextFitter : MonoBehaviour {

    Text text = null;

    Image image = null;

    /// <summary>
    /// Padding added to the text size: a text preferring 200 by 40 gives an image of 300 by 190.
    /// </summary>
    readonly Vector2 border = new Vector2(100, 150);

    public Color Color
    {
        set
        {
            text.color = value;
            image.color = value;
        }
    }

    public Color ColorSlow
    {
        set
        {
            text.color = Utils.LinearLerp(text.color, value, 0.01f);
            image.color = Utils.LinearLerp(image.color, value, 0.01f);
        }
    }

    public Color ColorSlower
    {
        set
        {
            text.color = Utils.LinearLerp(text.color, value, 0.002f);
            image.color = Utils.LinearLerp(image.color, value, 0.002f);
        }
    }

    void Start()
    {
        // Passing true also finds a Text on an inactive child; Update does nothing until both
        // references are found.
        text = GetComponentInChildren<Text>(true);
        image = GetComponent<Image>();
    }

	// Update is called once per frame
	void Update ()
    {

        if(text != null && image != null)
        {
            // An object named CouldFly keeps the text rect's own width and only fits the height.
            if (transform.name == "CouldFly")
            {
                image.rectTransform.sizeDelta = new Vector2(text.rectTransform.sizeDelta.x, text.preferredHeight) + border;
            }
            else
            {
                image.rectTransform.sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight) + border;
            }
        }
    }
}
