/*
 * Draws a ring with a LineRenderer. Start places 32 points on a unit circle starting at 90 degrees
 * and sets a five-key colour and alpha gradient, zero scale and a QuickScaleAnimator. FixedUpdate
 * adds 1/30 to time each step and deactivates the object once time reaches 1.25, about 38 steps.
 */
using UnityEngine;

public class RingParticle : MonoBehaviour
{
    public float time;
    private const float endTime = 1.25f;
    private LineRenderer rend;
    [HideInInspector]
    public bool started;
    private int count = 32;
    // Start is called before the first frame update
    public void Start()
    {
        // The started flag lets the setup run only once, although Start is public and is also
        // called by Unity.
        if (started == true)
            return;
        started = true;
        gameObject.SetActive(true);
        rend = GetComponent<LineRenderer>();
        time = 0;
        Vector3[] points = new Vector3[count];
        for (int i = 0; i < count; i++)
        {
            points[i] = new Coord((Angle)(90d + 360d * i / count)).V3;
        }
        rend.positionCount = count;
        rend.SetPositions(points);
        rend.widthMultiplier = 16;
        
        Gradient gradient = new Gradient();
        float param1;
        float param2;
        float param3;
        float param4;
        float param5;
        float param6;

        param1 = 1f;
        param2 = Calc.Lerp(Calc.AlongClamp(time, 0f, endTime), 0.5f, 0.5f);
        param3 = 0;
        param4 = Calc.Lerp(Calc.AlongClamp(time, 0f, endTime), 0.5f, 0f);
        param5 = Calc.Lerp(Calc.AlongClamp(time, 0f, endTime), 0.5f, 0f);
        param6 = 0.5f;
        // Red and blue stay at 0.5 while green varies; the keys at 0.25 and 0.75 shift red in
        // opposite directions by a random amount between param4 and param5.
        gradient.colorKeys = new GradientColorKey[]
        {
            new GradientColorKey(new Color(0.5f, param1, param6), 0.0f),
            new GradientColorKey(new Color(0.5f - Mathf.Lerp(param4, param5, Random.value), param2, param6), 0.25f),
            new GradientColorKey(new Color(0.5f, param3, param6), 0.5f),
            new GradientColorKey(new Color(0.5f + Mathf.Lerp(param4, param5, Random.value), param2, param6), 0.75f),
            new GradientColorKey(new Color(0.5f, param1, param6), 1.0f)
        };
        param1 = Calc.Lerp(Calc.AlongClamp(time, 0f, endTime), 0f, 0f);
        param2 = Calc.Lerp(Calc.AlongClamp(time, 0f, endTime), 0.2f, 0.2f);
        gradient.alphaKeys = new GradientAlphaKey[]
        {
            new GradientAlphaKey(param1, 0.0f),
            new GradientAlphaKey(param2, 0.25f),
            new GradientAlphaKey(param1, 0.5f),
            new GradientAlphaKey(param2, 0.75f),
            new GradientAlphaKey(param1, 1.0f)
        };
        rend.colorGradient = gradient;
        // Scale starts at zero, and QuickScaleAnimator is started before its startPos is set to
        // (128, 32, 1).
        transform.localScale = Vector3.zero;
        GetComponent<QuickScaleAnimator>().Start();
        GetComponent<QuickScaleAnimator>().startPos = new Vector3(128, 32, 1);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void FixedUpdate()
    {
        time += (1f / 30f);
        if(time >= endTime)
        {
            gameObject.SetActive(false);
        }
    }
    void OnEnable()
    {

    }
}
