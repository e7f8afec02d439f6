namespace XboxMathGames
{
    /// <summary>
    /// The menu page shown; each value is the index of its buttons in MenuScreen.Buttons
    /// </summary>
    public enum MenuMode
    {
        Main = 0,
        Play = 1,
        Local = 2,
        Network = 3,
        Progress = 4,
        Help = 5
    }
}
