/*
 * Checks the Progress and Help pages of the main menu and the Exit button: high-score paging and
 * list switching, the extra lists a developer profile can browse, trophy selection, statistics,
 * the help screens, the music toggle and the trial's buy-now prompt. Choose presses Down on the
 * current menu page until the wanted button is selected, then presses A, and Open chains two
 * Choose calls starting from the main menu. Tests that need the full game set
 * Guide.SimulateTrialMode to false before booting, since each disposed TestGame turns trial
 * simulation back on.
 */
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace XboxMathGames.Tests
{
    public class ProgressTests
    {
        /// <summary>Moves to a button of the menu page and presses it.</summary>
        static void Choose(TestGame game, int button)
        {
            while (game.menuScreen.Choice != button)
                game.Press(TestGame.Down);
            game.Press(TestGame.A);
        }

        /// <summary>From the main menu to the given Progress or Help button.</summary>
        static void Open(TestGame game, int mainButton, int button)
        {
            Choose(game, mainButton);
            Choose(game, button);
        }

        [Fact]
        public void HighScoresShowTenAPageBestFirstAndChangeListWithLeftAndRight()
        {
            using (TestGame game = new TestGame().Boot().ToMenu())
            {
                // Fifteen gamers score 100 to 1500 in list 1, and then a second, lower entry of 50
                // is added for Gamer 15.
                for (int i = 1; i <= 15; i++)
                    game.mScores.addEntry(1, new TopScoreEntry("Gamer " + i, i * 100), game.mSyncManager);
                game.mScores.addEntry(1, new TopScoreEntry("Gamer 15", 50), game.mSyncManager);
                Open(game, 1, 0);
                Assert.Equal(GameState.ScoreScreen, game.gameState);
                TopScoreEntry[] page = TestGame.Field<TopScoreEntry[]>(game.scoreScreen, "page");
                // Page one runs best first: Gamer 15's 1500 leads, and the tenth row has rank 10.
                Assert.Equal("Gamer 15", page[0].Gamertag);
                Assert.Equal(1500, page[0].Score);
                Assert.Equal(10, page[9].RankAtLastPageFill);

                // Down turns to the second page, ranks 11 to 15; rank 15 is Gamer 1 with 100 in
                // row 4, and row 5 is empty, so the 50 for Gamer 15 did not add a sixteenth row.
                game.Press(TestGame.Down);
                Assert.Equal(11, page[0].RankAtLastPageFill);
                Assert.Equal("Gamer 1", page[4].Gamertag);
                Assert.Null(page[5]);
                // Down on the last page stays on it, and Up goes back to rank 1.
                game.Press(TestGame.Down);
                Assert.Equal(11, page[0].RankAtLastPageFill);
                game.Press(TestGame.Up);
                Assert.Equal(1, page[0].RankAtLastPageFill);

                // Left leaves list 0 selected, and five Rights stop at list 3, the last list this
                // profile can reach.
                game.Press(TestGame.Left);
                Assert.Equal(0, TestGame.Field<int>(game.scoreScreen, "list"));
                for (int i = 0; i < 5; i++)
                    game.Press(TestGame.Right);
                Assert.Equal(3, TestGame.Field<int>(game.scoreScreen, "list"));

                // B on the score screen returns to the menu's main page.
                game.Press(TestGame.B);
                Assert.Equal(GameState.Menu, game.gameState);
                Assert.Equal(MenuMode.Main, game.menuScreen.Mode);
            }
        }

        [Fact]
        public void TheDeveloperAlsoSeesTheStatisticsLists()
        {
            // A profile name set in XBOXMATH_PROFILES makes this run a developer's; finally clears
            // it so later games boot without it.
            System.Environment.SetEnvironmentVariable("XBOXMATH_PROFILES", "DevTester One");
            try
            {
                using (TestGame game = new TestGame().Boot().ToMenu())
                {
                    // Setting one statistic and running one frame is enough to give list 4 an
                    // entry.
                    game.playScreen.players[0].Stats.QuestionsAnswered = 7;
                    game.Frames(1);
                    Assert.Equal(1, game.mScores.getFullListSize(4));
                    Open(game, 1, 0);
                    // Fifteen Rights stop at list 13, well beyond the 3 that other players reach.
                    for (int i = 0; i < 15; i++)
                        game.Press(TestGame.Right);
                    Assert.Equal(13, TestGame.Field<int>(game.scoreScreen, "list"));
                }
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("XBOXMATH_PROFILES", null);
            }
        }

        [Fact]
        public void AwardmentsShowAchievedTrophiesUnderAMovingCursor()
        {
            using (TestGame game = new TestGame().Boot().ToMenu())
            {
                Player player = game.playScreen.players[0];
                // Five games played achieve trophy 7 but not trophy 8.
                player.Stats.GamesPlayed = 5;
                Open(game, 1, 1);
                Assert.Equal(GameState.AwardmentScreen, game.gameState);
                Assert.True(player.Awardments.Trophies[7].Achieved);
                Assert.False(player.Awardments.Trophies[8].Achieved);
                // The cursor starts on trophy 0 and moves one trophy per Right or Left, leaving
                // the one it left unselected.
                for (int i = 0; i < 7; i++)
                    game.Press(TestGame.Right);
                Assert.True(player.Awardments.Trophies[7].isSelected);
                Assert.False(player.Awardments.Trophies[0].isSelected);
                game.Press(TestGame.Left);
                Assert.True(player.Awardments.Trophies[6].isSelected);
                Assert.False(player.Awardments.Trophies[7].isSelected);
                game.Press(TestGame.B);
                Assert.Equal(GameState.Menu, game.gameState);
            }
        }

        [Fact]
        public void StatisticsOpenAndBReturns()
        {
            using (TestGame game = new TestGame().Boot().ToMenu())
            {
                // A total score of 12000 gives level 2, one third of the way to the next level.
                game.playScreen.players[0].Stats.TotalScore = 12000;
                Open(game, 1, 2);
                Assert.Equal(GameState.StatScreen, game.gameState);
                Assert.Equal(2, game.playScreen.players[0].Stats.Level);
                Assert.Equal(1 / 3.0, game.playScreen.players[0].Stats.Progress, 3);
                game.Press(TestGame.B);
                Assert.Equal(GameState.Menu, game.gameState);
            }
        }

        [Fact]
        public void HelpScreensOpenAndTheFourthButtonTogglesTheMusic()
        {
            using (TestGame game = new TestGame().Boot().ToMenu())
            {
                // Help buttons 0 to 2 open these screens in order; B returns to the Help page and
                // a second B to the main page, so the next Open starts from there.
                GameState[] screens = { GameState.HowToPlayScreen, GameState.AwardmentHelpScreen, GameState.AllOtherInfoScreen };
                for (int i = 0; i < 3; i++)
                {
                    Open(game, 2, i);
                    Assert.Equal(screens[i], game.gameState);
                    game.Press(TestGame.B);
                    Assert.Equal(GameState.Menu, game.gameState);
                    Assert.Equal(MenuMode.Help, game.menuScreen.Mode);
                    game.Press(TestGame.B);
                }
                // Help button 3 is the music toggle, Buttons[5][3]; A makes it active and moves
                // its source rectangle from Y 240 to Y 480.
                Open(game, 2, 3);
                Button music = game.menuScreen.Buttons[5][3];
                Assert.False(music.Active);
                Assert.Equal(240, music.Source[0].Y);
                game.Press(TestGame.A);
                Assert.True(music.Active);
                Assert.Equal(480, music.Source[0].Y);
            }
        }

        [Fact]
        public void ExitInTheTrialOffersTheFullGameThenCloses()
        {
            using (TestGame game = new TestGame().Boot().ToMenu())
            {
                // Main button 3 is Exit; in the trial it first shows the buy-now screen, and the
                // sound bank is disposed only when B closes the game.
                Choose(game, 3);
                Assert.Equal(GameState.BuyNowScreen, game.gameState);
                Assert.False(game.soundBank.IsDisposed);
                game.Press(TestGame.B);
                Assert.True(game.soundBank.IsDisposed);
            }
            // In the full game Exit closes at once, so the sound bank is already disposed even
            // though the state still reads Menu.
            Guide.SimulateTrialMode = false;
            using (TestGame game = new TestGame().Boot().ToMenu())
            {
                Choose(game, 3);
                Assert.Equal(GameState.Menu, game.gameState);
                Assert.True(game.soundBank.IsDisposed);
            }
        }
    }
}
