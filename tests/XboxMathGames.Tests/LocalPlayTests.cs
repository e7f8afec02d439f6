/*
 * Drives the real game through local two-player games and checks scoring, round and game
 * statistics, the high-score lists and what survives a restart. StartLocalGame is the shared entry
 * path: it signs in Player Two, walks the menus and picks a difficulty, so each test begins with a
 * running PlayScreen. Disposing a TestGame turns trial simulation back on, so a test that needs
 * the full game sets Guide.SimulateTrialMode to false before each game it boots. The first test
 * boots a second game on the save folder of the first to read the saved data back.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace XboxMathGames.Tests
{
    public class LocalPlayTests
    {
        /// <summary>Player Two signs in and joins; the menu gamer starts a local game at the chosen difficulty.</summary>
        static void StartLocalGame(TestGame game, int difficultyButtonPresses)
        {
            // Start on controller Two signs the next profile in as a second player before the menu
            // gamer opens the menu.
            game.Press(TestGame.Start, PlayerIndex.Two);
            game.ToMenu();
            game.Press(TestGame.A);
            // Player Two's A comes between the menu gamer's presses on the Play page; the menu
            // gamer's next A picks Local, the first button, where the network tests need one Down
            // to reach Network.
            game.Press(TestGame.A, PlayerIndex.Two);
            game.Press(TestGame.A);
            // Each Down moves one difficulty button further; the tests show that zero presses give
            // difficulty 1 and two presses give difficulty 3.
            for (int i = 0; i < difficultyButtonPresses; i++)
                game.Press(TestGame.Down);
            game.Press(TestGame.A);
        }

        [Fact]
        public void TwoPlayersPlayFiveRoundsThenScoresStatisticsAndAwardmentsAreKept()
        {
            Guide.SimulateTrialMode = false;
            string folder;
            int score;
            // Two controllers are attached so that Player Two has a pad to sign in and answer
            // with.
            using (TestGame game = new TestGame().Boot(2))
            {
                folder = game.SaveFolder;
                StartLocalGame(game, 0);
                PlayScreen play = game.playScreen;
                Assert.Equal(GameState.Play, game.gameState);
                Assert.Equal(1, play.difficulty);
                Assert.True(play.players[1].isPlaying);

                // Question one: Player One right, Player Two wrong
                Assert.Equal("Round 1/5  Question 1/10", play.questionInfo);
                // (correctChoice + 1) % 4 is always one of the other three answers: a correct
                // choice of 3 gives 0.
                game.Answer(play.correctChoice, (play.correctChoice + 1) % 4);
                Assert.NotNull(play.players[0].Marker);
                double time = play.players[0].AnswerTime;
                game.NextQuestion();
                // A correct answer scores less the longer it takes, over a 5000 ms window:
                // answering at 2500 ms gives (int)((1 - 0.5) * 100) = 50 points.
                Assert.Equal((int)((1 - time / 5000) * 100), play.players[0].Score);
                Assert.Equal(1, play.players[0].Chain);
                Assert.Equal(0, play.players[1].Score);
                Assert.Equal(0, play.players[1].Chain);

                // Question two scores by speed and the chain's multiplier; Player Two's missing answer keeps no chain
                game.Answer(play.correctChoice, -1);
                time = play.players[0].AnswerTime;
                // With a chain of one correct answer behind it, the multiplier is 1.2, so the same
                // 2500 ms answer would now add (int)(1.2 * 50) = 60.
                Assert.Equal(1.2, play.players[0].Multiplier, 3);
                int before = play.players[0].Score;
                game.NextQuestion();
                Assert.Equal(before + (int)(1.2 * ((1 - time / 5000) * 100)), play.players[0].Score);
                Assert.Equal("Round 1/5  Question 3/10", play.questionInfo);

                // Questions 3 to 10 finish round one, after which the round statistics are
                // showing.
                for (int q = 3; q <= 10; q++)
                {
                    game.Answer(play.correctChoice, -1);
                    game.NextQuestion();
                }
                Assert.True(play.roundStats.isActive);
                Assert.Equal(10, play.players[0].Chain);
                Assert.Equal(10, play.roundStats.Stats[0].QuestionsCorrect);
                Assert.Equal(play.players[0].Score, play.roundStats.Stats[0].TotalScore);
                // Player Two answered only the first question, and wrongly, so its round stats
                // show one answered and none correct.
                Assert.Equal(1, play.roundStats.Stats[1].QuestionsAnswered);
                Assert.Equal(0, play.roundStats.Stats[1].QuestionsCorrect);
                // 6100 ms of game time, passed in 250 ms frames, lets the round statistics close
                // and round two start.
                game.Wait(6100);
                Assert.False(play.roundStats.isActive);
                Assert.Equal("Round 2/5  Question 1/10", play.questionInfo);
                // At this difficulty, round two's questions contain a subtraction.
                Assert.Contains(" - ", play.question);

                // Plays the remaining four rounds, waiting out each round statistics screen, until
                // the game statistics appear after question 50.
                while (!play.gameStats.isActive)
                {
                    game.Answer(play.correctChoice, -1);
                    game.NextQuestion();
                    if (play.roundStats.isActive)
                        game.Wait(6100);
                }
                game.Wait(20000);
                // The two counts match the 50 questions Player One answered and the single one
                // Player Two answered.
                Assert.Equal("50", play.gameStats.TextManager.Counts[0].Text);
                Assert.Equal("1", play.gameStats.TextManager.Counts[1].Text);

                score = play.players[0].Score;
                // A leaves the game statistics for the score screen, where both players have been
                // entered in list 0 with Player One first.
                game.Press(TestGame.A);
                Assert.Equal(GameState.ScoreScreen, game.gameState);
                Assert.Equal(2, game.mScores.getFullListSize(0));
                TopScoreEntry[] page = TestGame.Field<TopScoreEntry[]>(game.scoreScreen, "page");
                Assert.Equal("Player One", page[0].Gamertag);
                Assert.Equal(score, page[0].Score);
                Assert.Equal(2, page[1].RankAtLastPageFill);
                Assert.Equal(1, game.playScreen.players[0].Stats.GamesWon);
                Assert.Equal(0, game.playScreen.players[1].Stats.GamesWon);
                // Trophy 4 is checked here and again after the restart to show that it was saved.
                Assert.True(game.playScreen.players[0].Awardments.Trophies[4].Achieved);
                game.Press(TestGame.B);
                Assert.Equal(GameState.Menu, game.gameState);
            }

            Guide.SimulateTrialMode = false;
            // A new TestGame on the same folder boots from the saved files; Player One's
            // statistics and trophy must come back, and lists 0 and 3 must each hold two entries.
            using (TestGame game = new TestGame(folder).Boot().ToMenu())
            {
                Player one = game.playScreen.players[0];
                Assert.Equal(1, one.Stats.GamesPlayed);
                Assert.Equal(50, one.Stats.QuestionsAnswered);
                Assert.Equal(score, one.Stats.HighestScore);
                Assert.True(one.Awardments.Trophies[4].Achieved);
                Assert.Equal(2, game.mScores.getFullListSize(0));
                Assert.Equal(2, game.mScores.getFullListSize(3));
            }
        }

        [Fact]
        public void BackEndsAGameEarlyAndTheTrialRecordsNothing()
        {
            // There is no trial override here, so this game runs as the trial.
            using (TestGame game = new TestGame().Boot(2))
            {
                StartLocalGame(game, 0);
                game.Answer(game.playScreen.correctChoice, -1);
                game.NextQuestion();
                // Back during play ends the game at once and shows the score screen.
                game.Press(TestGame.Back);
                Assert.Equal(GameState.ScoreScreen, game.gameState);
                Assert.Equal(0, game.mScores.getFullListSize(0));
                Assert.False(game.playScreen.players[0].isPlaying);
                // Two more frames give any save time to run, yet the high-score file must still
                // not exist, because the trial records nothing.
                game.Frames(2);
                Assert.False(File.Exists(Path.Combine(game.SaveFolder, Global.containerName, Global.fileName_highscores)));
            }
        }

        [Fact]
        public void MediumAndEinsteinWaitForTheFullGame()
        {
            using (TestGame game = new TestGame().Boot(2))
            {
                // One Down chooses Medium; in the trial the game stays on the menu and the locked
                // buttons carry a [FULL] label.
                StartLocalGame(game, 1);
                Assert.Equal(GameState.Menu, game.gameState);
                Assert.Equal("Medium [FULL]", game.menuScreen.Buttons[2][1].Text);
                Assert.Equal("Einstein [FULL]", game.menuScreen.Buttons[2][2].Text);
            }
            Guide.SimulateTrialMode = false;
            using (TestGame game = new TestGame().Boot(2))
            {
                // In the full game, two Downs start Einstein at difficulty 3, whose questions
                // contain a closing bracket followed by an addition.
                StartLocalGame(game, 2);
                Assert.Equal(GameState.Play, game.gameState);
                Assert.Equal(3, game.playScreen.difficulty);
                Assert.Contains(") + ", game.playScreen.question);
            }
        }
    }
}
