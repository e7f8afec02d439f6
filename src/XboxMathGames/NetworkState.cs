/*
 * Names three network play states: title screen, play, and off.
 */
namespace XboxMathGames
{
    public enum NetworkState
    {
        Titlescreen,
        Play,
        Off
    }
}
