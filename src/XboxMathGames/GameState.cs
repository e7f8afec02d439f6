namespace XboxMathGames
{
    /// <summary>
    /// The screen the game is showing
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// FrontScreen is 0, the value of an unset GameState field.
        /// </summary>
        FrontScreen,
        Menu,
        Play,
        ScoreScreen,
        StatScreen,
        AwardmentScreen,
        AwardmentHelpScreen,
        HowToPlayScreen,
        AllOtherInfoScreen,
        Networking,
        BuyNowScreen
    }
}
