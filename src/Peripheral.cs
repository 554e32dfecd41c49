/// <summary>
/// Lists the three input peripheral kinds: Keyboard, XBox and PS4.
/// </summary>
public enum Peripheral
{
    Keyboard,
    XBox,
    PS4
}
