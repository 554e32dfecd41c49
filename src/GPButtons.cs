/// <summary>
/// This enum helps to refer to and remap buttons.
/// </summary>
public enum GPButtons
{
	LS = 0,
	RS = 1,
	A = 2,
	B = 3,
	X = 4,
	Y = 5,
	LB = 6,
	RB = 7,
	LT = 8,
	RT = 9,
	Start = 10,
	Select = 11,
	/// <summary>
	/// COUNT is 12, the number of buttons; update it when adding one.
	/// </summary>
	COUNT = 12,
}
