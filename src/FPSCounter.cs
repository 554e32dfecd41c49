/*
 * Averages per-frame FPS over windows of about one second and shows it in a UI text next to a
 * fixed-step count.
 */
using UnityEngine.UI;
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public Text box;

    float lastUpdate;
    int fixedCount;
    int frameCount;
    float fpsSum;
    float updateRate = 1;

    void FixedUpdate()
    {
        fixedCount++;
    }

    void Update()
    {
        fpsSum += (1.0f / Time.deltaTime);
        frameCount++;

        if (Time.time - lastUpdate > updateRate)
        {
            lastUpdate = Time.time;
            box.text = (fpsSum / frameCount).ToString("F2") + " ; " + fixedCount;
            fpsSum = 0;
            frameCount = 0;
        }
        // This resets every frame, so the shown count covers only fixed steps since the previous
        // frame.
        fixedCount = 0;
    }
}
