using UnityEngine.UI;
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public Text box;

    float lastUpdate;
    int fixedCount;
    int numCount;
    float averageNumber;
    float updateRate = 1;

    void FixedUpdate()
    {
        fixedCount++;
    }

    void Update()
    {
        // Averages instantaneous frame rate over about one second, e.g. 60 frames at 0.016 s shows
        // about 62.50.
        averageNumber += (1.0f / Time.deltaTime);
        numCount++;

        if (Time.time - lastUpdate > updateRate)
        {
            lastUpdate = Time.time;
            box.text = (averageNumber / numCount).ToString("F2") + " ; " + fixedCount;
            averageNumber = 0;
            numCount = 0;
        }
        // Reset every frame, so the number shown is the FixedUpdate steps since the previous
        // frame, not per second.
        fixedCount = 0;
    }
}
