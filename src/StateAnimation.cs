/*
 * Extends AnimationData with a movement-state tag, frame rate and looping flag.
 */
using UnityEngine;

public class StateAnimation : AnimationData {
	public enum Type {
		Default,
		Idle,
		Walk,
		Run,
		Jump,
		Fall,
		Dash,
		Slide
	}
	public Type animationType;
	public int frameRate=30;
	public bool loop=true;
}
