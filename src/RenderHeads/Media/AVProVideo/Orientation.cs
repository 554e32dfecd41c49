/*
 * Four orientation values: landscape and portrait, each either plain or flipped.
 */
namespace RenderHeads.Media.AVProVideo
{
	public enum Orientation
	{
        Landscape,
        LandscapeFlipped,
        Portrait,
        PortraitFlipped,		
	}
}
