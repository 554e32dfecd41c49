/// <summary>
/// This enum helps to refer to and remap axes.
/// </summary>
public enum GPAxis
{
	LSx = 0,
	LSy = 1,
	RSx = 2,
	RSy = 3,
	Dx = 4,
	Dy = 5,
	/// <summary>
	/// COUNT is 6, the number of axes; keep it last.
	/// </summary>
	COUNT
}
