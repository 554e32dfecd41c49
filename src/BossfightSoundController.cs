/*
 * Holds the boss-fight clips that the attacks play, such as arrowWindup and beam.
 */
using UnityEngine;

public class BossfightSoundController : MonoBehaviour
{
	public AudioClip lobShoot, lobWindup, lobConstant, clap, clapWindup, beam, burnWindup, burnDo, snap, arrowWindup, arrowShoot;
}
