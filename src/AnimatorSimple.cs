/*
 * Cycles a SpriteRenderer through a list of sprites at a fixed number of frames per second,
 * optionally backwards, with an extra wait each time the cycle lands on the first frame. Start
 * shows frame 0 and schedules the first change, and Update swaps sprites once Time.time passes
 * that deadline.
 */
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class AnimatorSimple : MonoBehaviour
{
    [SerializeField]
    public System.Collections.Generic.List<Sprite> frames = new System.Collections.Generic.List<Sprite>();

    [SerializeField] private int frameRate = 60;

    [SerializeField] private float pauseBetweenLoops;

    [SerializeField] private bool reverseFrames;

    private SpriteRenderer sr;

    private int framePointer;

    private float nextFrame;

    private void Start() {
        sr = GetComponent<SpriteRenderer>();
        sr.sprite = frames[0];
        nextFrame = Time.time + 1f / frameRate;
    }

    private void Update() {
        if (Time.time > nextFrame) {
            // Adding frames.Count before the modulo keeps the index non-negative when stepping
            // backwards, e.g. with 4 frames, (0 - 1 + 4) % 4 = 3.
            framePointer = (framePointer + (reverseFrames ? -1 : 1) + frames.Count) % frames.Count;
            nextFrame = Time.time + 1f / frameRate;

            if (framePointer == 0) {
                nextFrame += pauseBetweenLoops;
            }

            sr.sprite = frames[framePointer];
        }
    }
}
