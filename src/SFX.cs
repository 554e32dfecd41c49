public class SFX
{
}
