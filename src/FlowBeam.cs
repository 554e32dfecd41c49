/*
 * Animates a stack of beam lines. Start clones a SubBeam child twenty times under BottomBeam, then
 * resets through OnEnable. FixedUpdate advances time and starts the ring once time reaches 1, then
 * hides BottomBeam at endTime. While time is within 0 to endTime, Update gives every LineRenderer
 * a width and a freshly randomised gradient each frame.
 */
using System;

using UnityEngine;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class FlowBeam : MonoBehaviour
{
	/// <summary>
	/// Width goes from 0 to 128 as time runs from 0 to 1, and time is clamped there, so it stays at
	/// 128 until endTime.
	/// </summary>
	private float Width => Calc.Lerp(Calc.SineTween(Calc.AlongClamp(time, 0, 1)), 0, 128);

	public RingParticle ring;

	private Transform bottomBeam;
	public Transform BottomBeam
    {
		get
        {
			// Looks the child up on first use, so Start and OnEnable work even if nothing was
			// assigned.
			if (bottomBeam == null)
				bottomBeam = transform.Find("BottomBeam");
			return bottomBeam;
        }
		set => bottomBeam = value;
	}	

	private const float endTime = 1.25f;

	private float time;



	void Start()
	{
		var sub = BottomBeam.Find("SubBeam").gameObject;
		for (int i = 0; i < 20; i++)
		{
			var subbeam = Object.Instantiate(sub);
			subbeam.transform.SetParent(BottomBeam, false);
			// Clones sit 8 units apart, at y = 16, 24, … up to 8*19+16 = 168.
			subbeam.transform.localPosition = new Vector3(0, 8 * i + 16, 0);
		}

		// Runs the reset again so the new clones get a width and gradient at once.
		OnEnable();
	}

	void Update()
	{
		if (time >= 0 && time <= endTime)
        {
			foreach (var beam in BottomBeam.GetComponentsInChildrenAlternate<LineRenderer>())
			{
				beam.widthMultiplier = Width;

				var gradient = new Gradient();

				var s1 = 0.4f;
				var s2 = 0.2f;

				// Both stay 0 until time reaches 1. They then grow to 0.3 and 0.5 by endTime,
				// pushing the red channel up at key 0.25 and down at key 0.75.
				var q1 = Calc.Lerp(Calc.AlongClamp(time, 1, endTime), 0, 0.3f);
				var q2 = Calc.Lerp(Calc.AlongClamp(time, 1, endTime), 0, 0.5f);

				var sb = 0.5f;

				gradient.colorKeys = new GradientColorKey[]
				{
					new GradientColorKey(new Color(0.5f, Mathf.Lerp(s1, s2, Random.value), sb), 0),
					new GradientColorKey(new Color(0.5f + Mathf.Lerp(q1, q2, Random.value), Mathf.Lerp(s1, s2, Random.value), sb), 0.25f),
					new GradientColorKey(new Color(0.5f, Mathf.Lerp(s1, s2, Random.value), sb), 0.5f),
					new GradientColorKey(new Color(0.5f - Mathf.Lerp(q1, q2, Random.value), Mathf.Lerp(s1, s2, Random.value), sb), 0.75f),
					new GradientColorKey(new Color(0.5f, Mathf.Lerp(s1, s2, Random.value), sb), 1)
				};

				var a1 = 0.3f;
				var a2 = 0.3f;

				gradient.alphaKeys = new GradientAlphaKey[]
				{
					new GradientAlphaKey(a1, 0),
					new GradientAlphaKey(a2, 0.25f),
					new GradientAlphaKey(a1, 0.5f),
					new GradientAlphaKey(a2, 0.75f),
					new GradientAlphaKey(a1, 1f)
				};

				beam.colorGradient = gradient;
			}
		}
	}

	void FixedUpdate()
	{
		// The step is a fixed 1/30, so endTime 1.25 is reached after 38 fixed steps.
		time += 1f / 30f;

		if (time >= 1 && ring != null)
        {
			ring.Start();
		}

		if (time >= endTime)
		{
			BottomBeam.gameObject.SetActive(false);
		}
	}

    private void OnEnable()
    {
		time = 0;

		ring.started = false;
		ring.time = 0;
		ring.gameObject.SetActive(false);

		BottomBeam.gameObject.SetActive(true);

		// Applies width 0 at once rather than waiting for the next frame.
		Update();
	}
}
