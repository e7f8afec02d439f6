/*
 * Names two kinds of special button: music and other.
 */
namespace XboxMathGames
{
    public enum SpecialButtons
    {
        Music,
        Other
    }
}
