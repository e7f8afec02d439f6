/*
 * Covers how signed-in profiles map to players: the profile on controller One at boot, Start on
 * another controller signing the next profile into it, signing in from the menu, and sign-outs at
 * the menu and on the front screen. Boot(n) attaches n virtual controllers, and the tests press
 * Start on a free controller to add a gamer. When the menu gamer signs out, the game goes back to
 * the front screen, and the remaining gamers move up so that each keeps one player.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace XboxMathGames.Tests
{
    public class SignInTests
    {
        [Fact]
        public void StartOnControllerOneOpensTheMainMenuInTrialMode()
        {
            using (TestGame game = new TestGame().Boot())
            {
                // Player One is already signed in on controller One when the game boots, with a
                // valid avatar description.
                Assert.Equal("Player One", game.playScreen.players[0].Gamer.Gamertag);
                Assert.True(game.playScreen.players[0].avatarDescription.IsValid);
                // Start held while the device is chosen opens the menu once
                game.Hold(TestGame.Start);
                game.Frames(3);
                game.Release(TestGame.Start);
                Assert.Single(game.Components.OfType<EasyStorage.SharedSaveDevice>());
                Assert.Equal(GameState.Menu, game.gameState);
                Assert.Equal(MenuMode.Main, game.menuScreen.Mode);
                Assert.Equal(new[] { "Play", "Progress", "Help", "Exit" }, System.Array.ConvertAll(game.menuScreen.Buttons[0], b => b.Text));
                // The game's save device is the one stored in Global, and the fresh save folder
                // starts with an empty list 0.
                Assert.Same(game.saveDevice, Global.SaveDevice);
                Assert.True(Guide.IsTrialMode);
                Assert.Equal(0, game.mScores.getFullListSize(0));
            }
        }

        [Fact]
        public void StartOnAControllerWithNoProfileSignsTheNextProfileInThere()
        {
            using (TestGame game = new TestGame().Boot(2))
            {
                // Start on controller Two, which has no profile, signs Player Two in there and
                // adds a second player while the game stays on the front screen.
                game.Press(TestGame.Start, PlayerIndex.Two);
                Assert.Equal(GameState.FrontScreen, game.gameState);
                Assert.Equal(2, game.playScreen.playersCount);
                Assert.Equal("Player Two", game.playScreen.players[1].Gamer.Gamertag);
                Assert.Equal(PlayerIndex.Two, game.playScreen.players[1].PlayerIndex);
            }
        }

        [Fact]
        public void SigningInOffTheFrontScreenGoesBackToItWithAPlayerForEachGamer()
        {
            using (TestGame game = new TestGame().Boot(2).ToMenu())
            {
                game.Press(TestGame.A);
                // A held on the Play menu while the sign-in pane is open
                game.Hold(TestGame.A, PlayerIndex.Two);
                game.Frames(2);
                game.Release(TestGame.A, PlayerIndex.Two);
                Assert.Equal(GameState.FrontScreen, game.gameState);
                Assert.Null(game.menuScreen);
                Assert.Equal(new[] { "Player One", "Player Two" }, new[] { game.playScreen.players[0].Gamer.Gamertag, game.playScreen.players[1].Gamer.Gamertag });
            }
        }

        [Fact]
        public void SigningOutMarksThePlayerQuitAndTheMenuGamerSigningOutResetsTheGame()
        {
            using (TestGame game = new TestGame().Boot(3))
            {
                game.Press(TestGame.Start, PlayerIndex.Two);
                game.Press(TestGame.Start, PlayerIndex.Three);
                game.ToMenu();
                // When Player Two signs out at the menu, the menu stays open, but that player is
                // renamed Quit and taken out of play.
                SignedInGamer.SignOut(PlayerIndex.Two);
                game.Frames(1);
                Assert.Equal(GameState.Menu, game.gameState);
                Assert.Equal("Quit", game.playScreen.players[1].Name);
                Assert.False(game.playScreen.players[1].isPlaying);

                // When the menu gamer signs out, the game returns to the front screen, and only
                // Player Three remains, moved to the first slot.
                SignedInGamer.SignOut(PlayerIndex.One);
                game.Frames(1);
                Assert.Equal(GameState.FrontScreen, game.gameState);
                Assert.Equal(1, game.playScreen.playersCount);
                Assert.Equal("Player Three", game.playScreen.players[0].Gamer.Gamertag);

                // After Player Three also signs out no players remain, and Start on controller One
                // signs Player One back in so the menu can be reached again.
                game.Press(TestGame.Start, PlayerIndex.Three);
                SignedInGamer.SignOut(PlayerIndex.Three);
                game.Frames(1);
                Assert.Equal(GameState.FrontScreen, game.gameState);
                Assert.Equal(0, game.playScreen.playersCount);
                game.Press(TestGame.Start);
                Assert.Equal("Player One", game.playScreen.players[0].Gamer.Gamertag);
                game.ToMenu();
                Assert.Equal(GameState.Menu, game.gameState);
            }
        }

        [Fact]
        public void AtTheFrontScreenEachSignedInGamerHasOnePlayerWhoeverSignsOutOrBackIn()
        {
            using (TestGame game = new TestGame().Boot(3))
            {
                game.Press(TestGame.Start, PlayerIndex.Two);
                // Three rounds of signing Player Two out and back in must not add players: two
                // remain, and the second is still on controller Two.
                for (int i = 0; i < 3; i++)
                {
                    SignedInGamer.SignOut(PlayerIndex.Two);
                    game.Frames(1);
                    game.Press(TestGame.Start, PlayerIndex.Three); // signs Player Two back in on the free controller Two
                }
                Assert.Equal(2, game.playScreen.playersCount);
                Assert.Equal(PlayerIndex.Two, game.playScreen.players[1].PlayerIndex);

                // With Player One gone, Player Two moves to the first slot, and its gamer's Tag
                // points back at that player object.
                SignedInGamer.SignOut(PlayerIndex.One);
                game.Frames(1);
                Assert.Equal("Player Two", game.playScreen.players[0].Gamer.Gamertag);
                Assert.Same(game.playScreen.players[0], game.playScreen.players[0].Gamer.Tag);
                SignedInGamer.SignOut(PlayerIndex.Two);
                game.Frames(1);
                Assert.Equal(0, game.playScreen.playersCount);
            }
        }

        [Fact]
        public void TrialModeStaysOnWhateverTheSettings()
        {
            // A name set in XBOXMATH_PROFILES does not lift the trial, and finally clears the
            // variable.
            System.Environment.SetEnvironmentVariable("XBOXMATH_PROFILES", "PriroTroStudios");
            try
            {
                using (TestGame game = new TestGame().Boot())
                    Assert.True(Guide.IsTrialMode);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("XBOXMATH_PROFILES", null);
            }
        }
    }
}
