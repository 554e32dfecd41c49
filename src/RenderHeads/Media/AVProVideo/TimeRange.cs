/*
 * A time span stored as a start and a length, so its end is startTime + duration (2.5 and 4 end at
 * 6.5).
 */
namespace RenderHeads.Media.AVProVideo
{
	public struct TimeRange
	{
		public float startTime;	// seconds
		public float duration;	// seconds
	}
}
