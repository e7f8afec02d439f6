using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace XboxMathGames.Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartOnControllerOneOpensTheMainMenu()
        {
            using (TestGame game = new TestGame().Boot())
            {
                Assert.Equal("Player One", game.playScreen.players[0].Gamer.Gamertag);
                game.ToMenu();
                Assert.Equal(GameState.Menu, game.gameState);
                Assert.Equal(MenuMode.Main, game.menuScreen.Mode);
                Assert.True(Guide.IsTrialMode);
            }
        }
    }
}
