/*
 * Exercises the Network page of the Play menu: hosting a match with this console's two gamers, a
 * remote gamer leaving mid-match, and searching for and joining sessions created in the same
 * process. OpenNetworkScreen is the common path: Player Two signs in, then the menu gamer chooses
 * Play and the second button, Network, which puts the networker on its title screen. Other
 * sessions are made and joined directly through the NetworkSession API alongside the game's own.
 * The score sync manager is switched off while the network screen is open.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace XboxMathGames.Tests
{
    public class NetworkTests
    {
        /// <summary>Player Two signs in; the menu gamer opens Play > Network.</summary>
        static TestGame OpenNetworkScreen(TestGame game)
        {
            // Player Two signs in first so that a hosted session holds two local gamers.
            game.Press(TestGame.Start, PlayerIndex.Two);
            game.ToMenu();
            game.Press(TestGame.A);
            game.Press(TestGame.Down);
            game.Press(TestGame.A);
            return game;
        }

        [Fact]
        public void NetworkButtonOpensTheNetworkScreenWhichStopsTheScoreSyncUntilBack()
        {
            Guide.SimulateTrialMode = false;
            using (TestGame game = new TestGame().Boot(2))
            {
                game.Press(TestGame.Start, PlayerIndex.Two);
                game.ToMenu();
                // The score sync runs on the menu, must stop while the network screen is open, and
                // must resume after Back.
                Assert.True(game.mSyncManager.Enabled);
                game.Press(TestGame.A);
                // The Play page has exactly these two buttons in this order, so one Down moves
                // from Local to Network.
                Assert.Equal(new[] { "Local", "Network" }, System.Array.ConvertAll(game.menuScreen.Buttons[1], b => b.Text));
                game.Press(TestGame.Down);
                game.Press(TestGame.A);
                Assert.Equal(GameState.Networking, game.gameState);
                Assert.Equal(NetworkState.Titlescreen, game.networker.networkState);
                Assert.False(game.mSyncManager.Enabled);

                game.Press(TestGame.Back);
                Assert.Equal(GameState.Menu, game.gameState);
                Assert.True(game.mSyncManager.Enabled);
            }
        }

        [Fact]
        public void ThisConsolesGamersPlayAHostedMatch()
        {
            using (TestGame game = OpenNetworkScreen(new TestGame().Boot(2)))
            {
                // Y hosts a session that contains both of this console's signed-in gamers, with
                // this console as its host.
                game.Press(TestGame.Y);
                NetworkSession session = game.networker.networkSession;
                Assert.Equal(new[] { "Player One", "Player Two" }, new[] { session.AllGamers[0].Gamertag, session.AllGamers[1].Gamertag });
                Assert.True(session.IsHost);
                // Each LB changes the match difficulty; after two presses networkDifficulty is 3.
                game.Press(TestGame.LB);
                game.Press(TestGame.LB);
                Assert.Equal(3, game.networker.networkDifficulty);
                // RB starts the match, moving the session to Playing and the networker to its Play
                // state.
                game.Press(TestGame.RB);
                Assert.Equal(NetworkSessionState.Playing, session.SessionState);
                Assert.Equal(NetworkState.Play, game.networker.networkState);
                // Eight frames let the networker set up its match before its PlayScreen is read.
                game.Frames(8);

                // The match runs on a PlayScreen held in a private field of the networker,
                // separate from game.playScreen, so it is read through reflection.
                PlayScreen match = TestGame.Field<PlayScreen>(game.networker, "playScreen");
                Assert.Equal(3, match.difficulty);
                Assert.Equal(2, match.playersCount);
                Assert.Equal(new[] { "Player One", "Player Two" }, new[] { game.networker.playerTags[0], game.networker.playerTags[1] });
                // For each of two questions, 500 ms pass, both gamers hold the right answer's
                // button before either releases it, and then 2000 ms pass for the next question.
                for (int q = 0; q < 2; q++)
                {
                    game.Wait(500);
                    int right = match.correctChoice;
                    game.Hold(TestGame.AnswerButtons[right]);
                    game.Hold(TestGame.AnswerButtons[right], PlayerIndex.Two);
                    game.Release(TestGame.AnswerButtons[right]);
                    game.Release(TestGame.AnswerButtons[right], PlayerIndex.Two);
                    game.Wait(2000);
                }
                Assert.True(match.players[0].Score > 0);
                Assert.True(match.players[1].Score > 0);
                Assert.Equal(2, match.players[1].Chain);
                // The match's correct answers also count toward Player Two's own statistics on the
                // local PlayScreen.
                Assert.Equal(2, game.playScreen.players[1].Stats.QuestionsCorrect);
                // Two questions answered put the match on question 3 of round 1.
                Assert.Equal("Round 1/5  Question 3/10", match.questionInfo);

                // Back leaves the session, drops it and returns to the network title screen.
                game.Press(TestGame.Back);
                Assert.Null(game.networker.networkSession);
                Assert.Equal(NetworkState.Titlescreen, game.networker.networkState);
            }
        }

        [Fact]
        public void AGamerWhoAnswersAndLeavesBeforeTheHostReadsItLeavesTheMatchRunning()
        {
            using (TestGame game = OpenNetworkScreen(new TestGame().Boot(2)))
            {
                game.Press(TestGame.Y);
                // A second session in this process finds the hosted match and joins it as a
                // client; one client Update and two game frames let both sides see each other.
                NetworkSession client = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null)[0]);
                client.Update();
                game.Frames(2);
                // The client is marked ready before the host presses RB, so the match starts with
                // it included.
                client.LocalGamers[0].IsReady = true;
                game.Press(TestGame.RB);
                Assert.Equal(NetworkState.Play, game.networker.networkState);
                // The client sends its gamer id and the value 1 in order to the host, then leaves
                // at once, before the host has read the packet.
                PacketWriter answer = new PacketWriter();
                answer.Write(client.LocalGamers[0].Id);
                answer.Write(1);
                client.LocalGamers[0].SendData(answer, SendDataOptions.InOrder, client.Host);
                client.Dispose();
                game.Frames(2);
                // Two frames later the match is still running, and the host's session holds only
                // its own two gamers.
                Assert.Equal(2, game.networker.networkSession.AllGamers.Count);
            }
        }

        [Fact]
        public void SearchListsTheOpenSessionsAndAJoinsTheChosenOne()
        {
            using (TestGame game = OpenNetworkScreen(new TestGame().Boot(2)))
            {
                // X searches; with no other session open the list is empty, and B drops the list
                // entirely.
                game.Press(TestGame.X);
                Assert.Empty(game.networker.availableSessions);
                game.Press(TestGame.B);
                Assert.Null(game.networker.availableSessions);

                // another console opens a session and closes it before this one joins
                NetworkSession other = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch, 1, 4, 0, null, null, null));
                other.Update();
                game.Press(TestGame.X);
                other.Dispose();
                game.Press(TestGame.A);
                Assert.Null(game.networker.networkSession);
                Assert.Null(game.networker.availableSessions);

                // it opens one again
                other = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch, 1, 4, 0, null, null, null));
                other.Update();
                // With a fresh session open, the search lists it under its host's gamertag, Player
                // One.
                game.Press(TestGame.X);
                Assert.Equal("Player One", game.networker.availableSessions[0].HostGamertag);
                game.Press(TestGame.A);
                Assert.NotNull(game.networker.networkSession);
                Assert.False(game.networker.networkSession.IsHost);
                Assert.Equal(NetworkSessionState.Lobby, game.networker.networkSession.SessionState);
                // Joined as a client, the lobby holds three gamers: the other session's one plus
                // this console's two.
                Assert.Equal(3, game.networker.networkSession.AllGamers.Count);
                game.Press(TestGame.B);
                Assert.Null(game.networker.networkSession);

                // joined again, the match starts and its host leaves: back to the title menu
                game.Press(TestGame.X);
                game.Press(TestGame.A);
                game.Press(TestGame.RB);
                other.StartGame();
                game.Frames(2);
                Assert.Equal(NetworkState.Play, game.networker.networkState);
                // When the host disposes its session, this console goes back to the title screen
                // with no session.
                other.Dispose();
                game.Frames(2);
                Assert.Equal(NetworkState.Titlescreen, game.networker.networkState);
                Assert.Null(game.networker.networkSession);
            }
        }
    }
}
