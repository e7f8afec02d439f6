/*
 * Boots one game and checks its first state: the front screen, a 1280 by 720 back buffer, the
 * GameLobby and QuartzMS assets, and the Collision cue.
 */
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace XboxMathGames.Tests
{
    public class StartTests
    {
        [Fact]
        public void GameStartsOnItsFrontScreenWithAllContent()
        {
            using (TestGame game = new TestGame().Boot())
            {
                Assert.Equal(GameState.FrontScreen, game.gameState);
                Assert.Equal(1280, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(720, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                Assert.NotNull(game.GameLobby);
                Assert.NotNull(game.QuartzMS);
                Assert.NotNull(game.soundBank.GetCue("Collision"));
            }
        }
    }
}
