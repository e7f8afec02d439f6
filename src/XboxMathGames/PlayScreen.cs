/*
 * Runs a timed multiple-choice arithmetic quiz for up to four players, one instance holding all
 * round state. StartPlaythrough resets scores and timings and calls ResetQuestion, which advances
 * the question and level counters and calls ChangeQuestion to build the question text, the numeric
 * answer and four choices, using GetAnswers for the wrong ones. Update runs every frame: it polls
 * players, advances the questionTime clock and calls EndQuestion once everyone has answered or
 * time runs out. EndQuestion uses that same clock to reveal answers, score and finally reset.
 * After every ten questions the round stats show; after level five the end stats show;
 * EndPlaythrough then records scores and switches to the score screen.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XboxMathGames
{
    public class PlayScreen
    {
        //-----------------------------------------------------------------------------
        // Variables
        //-----------------------------------------------------------------------------
        public static System.Random rand = new System.Random();

        // strings
        public string question;
        /// <summary>
        /// Text of the form "Round x/5 Question y/10", rebuilt by ResetQuestion.
        /// </summary>
        public string questionInfo;
        /// <summary>
        /// Measured size of questionInfo in the Kootenay font, used only to centre it.
        /// </summary>
        public Vector2 questionInfoSize;
        /// <summary>
        /// Top-left corner that centres questionInfo on x = 640 at y = 610.
        /// </summary>
        public Vector2 questionInfoLocation;
        /// <summary>
        /// Where the square root symbol is drawn over the radicand of a hard level-five question;
        /// set only in that ChangeQuestion case.
        /// </summary>
        public Vector2 SquareRootPosition;

        /// <summary>
        /// Correct value of the current question. It is a float because one hard case adds a square
        /// root.
        /// </summary>
        public float answer;
        /// <summary>
        /// The four choice strings; the entry at correctChoice is the correct answer.
        /// </summary>
        public string[] answers;

        /// <summary>
        /// Milliseconds since the current question began. It keeps running past questionLength
        /// through the end phase, and ResetQuestion sets it back to 0.
        /// </summary>
        public double questionTime;
        /// <summary>
        /// Milliseconds the round or end stats have been shown; shared by both stats phases.
        /// </summary>
        public double statsTime;
        /// <summary>
        /// How long round stats stay up, 6000 ms.
        /// </summary>
        public double statsLength;
        /// <summary>
        /// Delay before the choices appear, 250 ms into each question.
        /// </summary>
        public double pause;
        /// <summary>
        /// Answering window in milliseconds: 5000 at level one, growing by 500 each level.
        /// </summary>
        public double questionLength;
        /// <summary>
        /// Length of the post-question phase, 1500 ms, during which EndQuestion reveals and scores.
        /// </summary>
        public double endLength;
        /// <summary>
        /// Time at which the EndTimer cue plays, kept 600 ms before questionLength.
        /// </summary>
        public double soundTime;

        /// <summary>
        /// Set once questionTime reaches pause; cleared by ResetQuestion.
        /// </summary>
        public bool areAnswersDisplayed;
        /// <summary>
        /// Recomputed each frame; true only when every playing player has answered.
        /// </summary>
        public bool allAnswered;
        /// <summary>
        /// Turns on the highlight behind the correct choice during the end phase.
        /// </summary>
        public bool isCorrectAnswerDisplayed;
        /// <summary>
        /// Guards scoring, because EndQuestion is called on every frame of the end phase but must
        /// add points only once per question.
        /// </summary>
        public bool scoresUpdated;
        /// <summary>
        /// Keeps the EndTimer cue to one play per question; it is also set when everyone answers
        /// early, so the cue is skipped.
        /// </summary>
        public bool soundPlayed;

        /// <summary>
        /// Player slots indexed 0 to playersCount - 1. Some methods skip null or non-playing
        /// entries, but others index them directly.
        /// </summary>
        public Player[] players;

        public int playersCount;
        /// <summary>
        /// Index 0 to 3 of the correct entry in answers.
        /// </summary>
        public int correctChoice;
        /// <summary>
        /// Question within the current level, 1 to 10 once a question is live.
        /// </summary>
        public int questionNumber;
        /// <summary>
        /// Current level, 1 to 5; reaching 6 marks the playthrough finished.
        /// </summary>
        public int levelNumber;
        public int difficulty;      // 1 - Easy, 2 - Normal, 3 - Hard
        /// <summary>
        /// Questions per level; ResetQuestion compares questionNumber against this plus one.
        /// </summary>
        public int questionsPerLevel;

        /// <summary>
        /// Recreated in StartPlaythrough and drawn every frame by both draw methods.
        /// </summary>
        public ChainDisplay chainDisplay;

        /// <summary>
        /// Recreated in StartPlaythrough, updated each question frame from this screen's state, and
        /// drawn by both draw methods.
        /// </summary>
        public TimerBar timerBar;

        /// <summary>
        /// Per-round totals. It is replaced with a fresh instance after each round's stats have
        /// been shown, so counts start from zero each round.
        /// </summary>
        public RoundStats roundStats;
        /// <summary>
        /// Whole-playthrough totals for local play, activated when levelNumber reaches 6.
        /// </summary>
        public EndGameStats gameStats;
        /// <summary>
        /// Whole-playthrough totals for network play. It is a RoundStats instance that is never
        /// replaced during a playthrough, so it accumulates across rounds.
        /// </summary>
        public RoundStats networkGameStats;

        // update
        public void Update(MathGame mathGame, GameTime gameTime, bool network)
        {
            // Avatar animations advance every frame, including while stats screens are shown.
            foreach (Player player in players)
            {
                if (player != null && player.isPlaying == true && player.avatarAnimation != null)
                {
                    player.avatarAnimation.Update(gameTime.ElapsedGameTime, true);
                }
            }
			// No playthrough stats
			if (gameStats.isActive == false && network == false || networkGameStats.isActive == false && network == true)
			{
				// Round stats
				if (roundStats.isActive == false)
				{
					// Get Player Input
					allAnswered = true;
					// Polls each playing player, locally or from the network. allAnswered survives
					// only if every one has answered; with no playing player at all it stays true,
					// so the question ends at once.
					for (int i = 0; i < playersCount; i++)
					{
						if (players[i] != null && players[i].isPlaying == true)
						{
							if (!network)
							{
								players[i].Update(gameTime, mathGame);
							}
							else
							{
								players[i].NetworkUpdate(gameTime, this);
							}
							if (players[i].hasAnswered == false)
							{
								allAnswered = false;
							}
						}
					}

					// Check if players are done answering
					if (allAnswered == true)
					{
						// When everyone answers before time runs out, the clock jumps to
						// questionLength so the end phase starts now instead of waiting.
						// soundPlayed is set so the EndTimer cue does not play.
						if (questionTime < questionLength)
						{
                            soundPlayed = true;
                            questionTime = questionLength;
                            EndQuestion(mathGame);
						}
					}
					// Question End
					if (questionTime > questionLength)
					{
						// From here on EndQuestion runs every frame. Its stages depend only on
						// questionTime, so repeated calls step through revealing, scoring and
						// resetting.
						EndQuestion(mathGame);
					}
					
                    //End sound
                    if (!soundPlayed)
                    {
                        // Example at level one: soundTime 4400, so the cue sounds 600 ms before
                        // the 5000 ms window closes.
                        if (questionTime >= soundTime)
                        {
                            mathGame.soundBank.PlayCue("EndTimer");
                            soundPlayed = true;
                        }
                    }
					// Update TimeBar
					timerBar.Update(this);
					// Update Timer
					questionTime += gameTime.ElapsedGameTime.TotalMilliseconds;

					// The clock was advanced just above, after the end checks, so those checks
					// always see the previous frame's time.
					if (questionTime >= pause)
					{
						areAnswersDisplayed = true;
					}
				}
				// Display Round Stats
				else
				{
					// While round stats show, questionTime does not advance. The next question was
					// already generated by ResetQuestion and waits until the stats close.
					statsTime += gameTime.ElapsedGameTime.TotalMilliseconds;
					if (statsTime >= statsLength)
					{
						// After 6000 ms the stats hide and a new RoundStats replaces the old one,
						// clearing per-round counts for the next round.
						roundStats.isActive = false;
						statsTime = 0;
						roundStats = new RoundStats(this);
						// Change avatar animation presets according to chain and score
						for (int i = 0; i < playersCount; i++)
						{
							// Picks an avatar preset from the chain: 0, 1–3, 4–9 or 10, the cap
							// kept by EndQuestion. These are separate ifs, so a score below 50
							// overrides whatever the chain chose. Example: chain 5 with score 40
							// first gets Clap, then FemaleYawn.
							if (players[i] != null && players[i].isPlaying == true && players[i].avatarDescription != null && players[i].avatarDescription.IsValid)
							{
                                if (players[i].Chain == 0)
                                {
                                    players[i].avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.FemaleConfused);
                                }
                                if (players[i].Chain > 0 && players[i].Chain < 4)
                                {
                                    players[i].avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.FemaleLaugh);
                                }
                                if (players[i].Chain > 3 && players[i].Chain < 10)
                                {
                                    players[i].avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Clap);
                                }
                                if (players[i].Chain == 10)
                                {
                                    players[i].avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
                                }
                                if (players[i].Score < 50)
                                {
                                    players[i].avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.FemaleYawn);
                                }
							}
						}
					}
				}
			}
			// Displays endgame stats
            else
            {
                // End stats phase, reached when gameStats (local) or networkGameStats (network) is
                // active.
                statsTime += gameTime.ElapsedGameTime.TotalMilliseconds;
                // Keeps round stats hidden so only the end stats are drawn.
                roundStats.isActive = false;
                // I have no idea why, but if the start button is
                // pushed too soon it will quit the game to the start screen
                if (statsTime >= 1000)
                {
                    // A press is detected on release: the button was pressed last frame and is
                    // released now. The 1000 ms wait means the press that closed the last round
                    // cannot also leave the end stats.
                    if (mathGame.CurrentPad.Buttons.Back == ButtonState.Released && mathGame.OldPad.Buttons.Back == ButtonState.Pressed)
                    {
                        EndPlaythrough(mathGame, true);
                        statsTime = 0;
                    }
                    else if (mathGame.CurrentPad.Buttons.A == ButtonState.Released && mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                    {
                        EndPlaythrough(mathGame, true);
                        statsTime = 0;
                    }
                }
                // Only local games update the end stats object; network end stats are just timed
                // here.
                if (!network)
                {
                    gameStats.Update(mathGame, gameTime, network);
                }
            }
			// End Playthrough
			if (mathGame.CurrentPad.Buttons.Back == ButtonState.Released && mathGame.OldPad.Buttons.Back == ButtonState.Pressed)
			{
				// A Back release ends the playthrough from any phase with gameFinished false, so
				// GamesPlayed and GamesWon are not incremented.
				EndPlaythrough(mathGame, false);
			}
        }

        // Displays all the things
        public void NetworkDraw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            // Draw answer box
			spriteBatch.Draw(mathGame.AnswerBox, new Rectangle(290, 418, 700, 100), Color.White);
			// Draw BonusScore
			chainDisplay.Draw(spriteBatch, mathGame, this);
			// Draw Timer Box
            timerBar.Draw(spriteBatch, mathGame);
			// Display Question
			spriteBatch.DrawString(mathGame.SegoeUIMono, question, new Vector2(315, 230), Color.Black);
			// Fixed colour for each network slot, by slot index.
			Color[] PlayerColors = new Color[4];
			PlayerColors[0] = Color.Red;
			PlayerColors[1] = Color.Blue;
			PlayerColors[2] = Color.Green;
			PlayerColors[3] = Color.Gold;
			// Tag widths let slots 1 and 3 be right-aligned at x = 940, while slots 0 and 2 start
			// at x = 330. Slots 0 and 1 are on the row at y = 55 and slots 2 and 3 on the row at y
			// = 125.
			int[] tagSize = new int[4];
			for (int i = 0; i < playersCount; i++)
			{
				// Requires networker.playerTags to hold at least playersCount entries.
				tagSize[i] = (int)mathGame.Pericles.MeasureString(mathGame.networker.playerTags[i].ToString()).X;
			}
			// The checks count down so each slot is drawn only when that many players exist; for
			// example, playersCount 2 draws slots 1 and 0.
			if (playersCount > 3)
			{
				spriteBatch.DrawString(mathGame.Pericles, mathGame.networker.playerTags[3].ToString(), new Vector2(940 - tagSize[3], 125), PlayerColors[3]);
			}
			if (playersCount > 2)
			{
				spriteBatch.DrawString(mathGame.Pericles, mathGame.networker.playerTags[2].ToString(), new Vector2(330, 125), PlayerColors[2]);
			}
			if (playersCount > 1)
			{
				spriteBatch.DrawString(mathGame.Pericles, mathGame.networker.playerTags[1].ToString(), new Vector2(940 - tagSize[1], 55), PlayerColors[1]);
			}
			if (playersCount > 0)
			{
				spriteBatch.DrawString(mathGame.Pericles, mathGame.networker.playerTags[0].ToString(), new Vector2(330, 55), PlayerColors[0]);
			}
			// Only hard level five uses a square root. The symbol is overlaid at
			// SquareRootPosition, where ChangeQuestion left extra spacing in the question text.
			if (difficulty == 3 && levelNumber == 5)
			{
				spriteBatch.Draw(mathGame.SquareRootSymbol, SquareRootPosition, Color.White);
			}
			spriteBatch.DrawString(mathGame.Kootenay, questionInfo, questionInfoLocation, Color.Black);
			// Display Correct Answer
			if (isCorrectAnswerDisplayed == true)
			{
				// Each choice slot is 173 px wide starting at x = 300. For example, correctChoice
				// 2 puts the highlight at x = 646.
				spriteBatch.Draw(mathGame.RightAnswerBackground, new Rectangle(300 + correctChoice * 173, 428, 162, 50), Color.White);
			}
			// Displays answers
			if (areAnswersDisplayed == true)
			{
				// Choice text sits 40 px inside its highlight slot: x = 340 + 173·i.
				for (int i = 0; i < 4; i++)
				{
					spriteBatch.DrawString(mathGame.SegoeUIMono, answers[i], new Vector2(340 + 173 * i, 412), Color.Black);
				}
			}
			// Round Stats
			if (roundStats.isActive == true)
			{
				// The true flag selects network layout; Draw passes false for local play.
				roundStats.Draw(spriteBatch, mathGame, true);
			}
			// Network end stats are drawn on top of everything else.
			if (networkGameStats.isActive == true)
            {
                networkGameStats.Draw(spriteBatch, mathGame, true);
            }
        }

        /// <summary>
        /// Local-play drawing: avatars first, then the background, then player tabs, question,
        /// choices and any active stats. Later draws appear above earlier ones.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            foreach (Player player in players)
            {
                if (player != null && player.isPlaying == true && player.avatarAnimation != null)
                {
                    // Avatars are rendered from each animation's current bones and expression,
                    // which Update advances.
                    player.avatarRenderer.Draw(player.avatarAnimation.BoneTransforms, player.avatarAnimation.Expression);
                }
            }
            // Draw Background
            spriteBatch.Draw(mathGame.GameScreen, new Vector2(0, 0), Color.White);
            // Draw the correct player tabs
            for (int i = 0; i < playersCount; i++)
            {  
                // Only active players get a tab.
                if (players[i] != null && players[i].isPlaying == true)
                {
                    players[i].Draw(spriteBatch, mathGame);
                }
            }
            // Draw answer box
            spriteBatch.Draw(mathGame.AnswerBox, new Rectangle(290, 418, 700, 100), Color.White);
            // Draw BonusScore
			chainDisplay.Draw(spriteBatch, mathGame, this);
			// Draw Timer Box
            timerBar.Draw(spriteBatch, mathGame);
			// Display Question
			spriteBatch.DrawString(mathGame.SegoeUIMono, question, new Vector2(315, 230), Color.Black);
			// Same square root overlay as in network drawing, for hard level five.
			if (difficulty == 3 && levelNumber == 5)
			{
				spriteBatch.Draw(mathGame.SquareRootSymbol, SquareRootPosition, Color.White);
			}
			spriteBatch.DrawString(mathGame.Kootenay, questionInfo, questionInfoLocation, Color.Black);
            // Display Correct Answer
            if (isCorrectAnswerDisplayed == true)
            {
                // Same highlight geometry as in NetworkDraw: x = 300 + 173·correctChoice.
                spriteBatch.Draw(mathGame.RightAnswerBackground, new Rectangle(300 + correctChoice * 173, 428, 162, 50), Color.White);
            }
            // Displays answers
            if (areAnswersDisplayed == true)    
            {
                // Choices appear only after the 250 ms pause, so the question is seen first.
                for (int i = 0; i < 4; i++)
                {
                    spriteBatch.DrawString(mathGame.SegoeUIMono, answers[i], new Vector2(340 + 173 * i, 412), Color.Black);
                }
            }
            // Round Stats
            if (roundStats.isActive == true)
            {   
                // Round stats use local layout here.
                roundStats.Draw(spriteBatch, mathGame, false);
            }
            // Play through Stats
            if (gameStats.isActive == true)
            {
                // End stats draw last so they cover the play screen.
                gameStats.Draw(spriteBatch, mathGame);
            }
        }

        //-----------------------------------------------------------------------------
        // Game constructor, start
        //-----------------------------------------------------------------------------
        public void StartPlaythrough(MathGame mathGame, int difficulty)
        {
            // Stored difficulty selects the question set in ChangeQuestion and the high score
            // table, via difficulty - 1, in EndPlaythrough.
            this.difficulty = difficulty;
            // Clears the stat screen's refresh flag at the start of every playthrough.
            mathGame.statScreen.isSkillRefreshed = false;
            // No null check is made here, so every slot below playersCount must hold a player.
            for (int i = 0; i < playersCount; i++)
            {
                players[i].Score = 0;
                players[i].Chain = 0;
            }
            // Ten questions per level over five levels gives fifty questions per playthrough.
            questionsPerLevel = 10;
            levelNumber = 1;
            questionNumber = 0;
            questionLength = 5000;
            endLength = 1500;
            pause = 250;
            // Example: 5000 - 600 = 4400 ms at level one; ResetQuestion raises both values by 500
            // per level, keeping the 600 ms lead.
            soundTime = questionLength - 600;
            soundPlayed = false;
            statsLength = 6000;
            chainDisplay = new ChainDisplay();
            timerBar = new TimerBar();
            // Three stats objects are created fresh. networkGameStats is not replaced again until
            // the next playthrough.
            roundStats = new RoundStats(this);
            gameStats = new EndGameStats(this);
            networkGameStats = new RoundStats(this);
            // questionNumber is 0 here, so ResetQuestion raises it to 1 and generates the first
            // question.
            ResetQuestion(mathGame);
        }

        // Records scores and stats, saves high scores and moves to the score screen
        public void EndPlaythrough(MathGame mathGame, bool gameFinished)
        {
            // Trial mode skips all recording and only switches to the score screen.
            if (!Guide.IsTrialMode)
            {
                // isLocal is read before the null check, so slots below playersCount must be
                // non-null. Only local players' stats and scores are recorded.
                for (int i = 0; i < playersCount; i++)
                {
                    if (players[i].isLocal == true)
                    {
                        // Player has played
                        if (players[i] != null && players[i].isPlaying == true)
                        {
                            // Create local highscore
                            TopScoreEntry highScoreEntry = new TopScoreEntry(players[i].Gamer.Gamertag, players[i].Score);
                            // Tables 0 to 2 hold per-difficulty high scores; an entry with this
                            // playthrough's score goes into the current one.
                            mathGame.mScores.addEntry(difficulty - 1, highScoreEntry, mathGame.mSyncManager);
                            // Write local stats
                            players[i].Stats.HighestScore = (int)MathHelper.Max(players[i].Score, players[i].Stats.HighestScore);
                            // Only a completed playthrough counts as a game played; quitting with
                            // Back passes false.
                            if (gameFinished)
                            {
                                players[i].Stats.GamesPlayed++;
                            }
                            players[i].Stats.TotalScore = players[i].Stats.TotalScore + players[i].Score;
                            TopScoreEntry totalScoreEntry = new TopScoreEntry(players[i].Gamer.Gamertag, players[i].Stats.TotalScore);
                            // Table 3 holds lifetime total scores, using the total just
                            // accumulated.
                            mathGame.mScores.addEntry((3), totalScoreEntry, mathGame.mSyncManager);
                            // End game stuff maybe
                            mathGame.scoreScreen = new HighScoreScreen(mathGame.mScores, difficulty - 1);
                            mathGame.gameState = GameState.ScoreScreen;
                            // A player wins when no one has a strictly higher score, so tied top
                            // players all gain a win. Comparing the player with itself never
                            // clears the flag.
                            if (gameFinished == true && playersCount > 1)
                            {
                                // Did this player win?
                                bool winner = true;
                                for (int j = 0; j < playersCount; j++)
                                {
                                    if (players[i].Score < players[j].Score)
                                    {
                                        winner = false;
                                    }
                                }
                                if (winner == true)
                                {
                                    players[i].Stats.GamesWon++;
                                }
                            }
                        }
                    }
                }
                // High scores are written through the save device only when it is ready. Any
                // exception is swallowed so the switch to the score screen still happens.
                try
                {
                    if (Global.SaveDevice.IsReady)
                    {
                        Global.SaveDevice.SaveAsync((Global.containerName), (Global.fileName_highscores), (stream =>
                        {
                            using (BinaryWriter writer = new BinaryWriter(stream))
                            {
                                mathGame.mScores.save(writer);
                                writer.Close();
                            }
                        }
                            ));
                    }
                }
                catch
                {
                }
                // Marks stats and awardments for saving by their own screens and forces an
                // awardment refresh.
                mathGame.statScreen.needSaving = true;
                mathGame.awardmentScreen.needSaving = true;
                mathGame.awardmentScreen.areAwardmentsRefreshed = false;
            }

            else
            {
                mathGame.scoreScreen = new HighScoreScreen(mathGame.mScores, difficulty - 1);
                mathGame.gameState = GameState.ScoreScreen;
            }
            // Clearing isPlaying stops every per-player update and draw loop on this screen.
            for (int x = 0; x < playersCount; x++)
            {
                players[x].isPlaying = false;
            }
        }

        // Checks before moving to next question
        public void EndQuestion(MathGame mathGame)
        {
            // Display answers at question end
            if (questionTime > questionLength)
            {
                // Staged by time past the window. Example at level one (5000 ms window, 1500 ms
                // end length): tabs show after 5000 ms, the correct highlight after 5250 (1500/6 =
                // 250), scoring after 5375 (1500/4 = 375), and the reset after 6500.
                for (int i = 0; i < playersCount; i++)
                {
                    // Only players who answered get their answer tab shown.
                    if (players[i] != null && players[i].isPlaying == true && players[i].hasAnswered == true)
                    {
                        players[i].AnswerTab.isDisplayed = true;
                    }
                }
            }
            // Display correct answer a sixth of the end length after question end
            if (questionTime > questionLength + endLength/6)
            {
                // endLength is a double, so endLength/6 divides without truncation.
                isCorrectAnswerDisplayed = true;
            }
            // Update scores a quarter of the end length after question end
            if (questionTime > questionLength + endLength/4)
            {
                // Scoring runs once per question; ResetQuestion clears the flag.
                if (scoresUpdated == false)
                {
                    for (int i = 0; i < playersCount; i++)
                    {
                        if (players[i] != null && players[i].isPlaying == true)
                        {
                            if (players[i].hasAnswered == true)
                            {
                                // Lifetime stats change only for local players, but the three
                                // session stats objects below count every answering player.
                                if (players[i].isLocal == true)
                                {
                                    players[i].Stats.QuestionsAnswered++;
                                    players[i].Stats.TotalAnswerTime += players[i].AnswerTime;
                                    // Running average is the total answer time divided by the
                                    // count, just incremented so it is at least 1.
                                    players[i].Stats.AverageAnswerTime =
                                        players[i].Stats.TotalAnswerTime / players[i].Stats.QuestionsAnswered;
                                }
                                roundStats.Stats[i].QuestionsAnswered++;
								gameStats.Stats[i].QuestionsAnswered++;
								networkGameStats.Stats[i].QuestionsAnswered++;
                                roundStats.Stats[i].TotalAnswerTime += players[i].AnswerTime;
                                roundStats.Stats[i].AverageAnswerTime = 
                                    roundStats.Stats[i].TotalAnswerTime / roundStats.Stats[i].QuestionsAnswered;
                                gameStats.Stats[i].TotalAnswerTime += players[i].AnswerTime;
                                gameStats.Stats[i].AverageAnswerTime =
                                    gameStats.Stats[i].TotalAnswerTime / gameStats.Stats[i].QuestionsAnswered;
								networkGameStats.Stats[i].TotalAnswerTime += players[i].AnswerTime;
								networkGameStats.Stats[i].AverageAnswerTime =
									networkGameStats.Stats[i].TotalAnswerTime / networkGameStats.Stats[i].QuestionsAnswered;
								if (players[i].isCorrect == true)
								{
									// Points shrink linearly with answer time, then are truncated.
									// Example: Multiplier 2, AnswerTime 1000, questionLength 5000
									// gives 2 × 0.8 × 100 = 160. The same value is added to the
									// three session totals below.
									players[i].Score = players[i].Score +
                                    (int)(players[i].Multiplier * ((1 - players[i].AnswerTime / questionLength) * 100));
									// A correct answer extends the chain.
									players[i].Chain++;
									if (players[i].isLocal == true)
                                    {
                                        players[i].Stats.QuestionsCorrect++;
                                    }
                                    roundStats.Stats[i].TotalScore = roundStats.Stats[i].TotalScore +
                                        (int)(players[i].Multiplier * ((1 - players[i].AnswerTime / questionLength) * 100));
                                    gameStats.Stats[i].TotalScore = gameStats.Stats[i].TotalScore +
                                        (int)(players[i].Multiplier * ((1 - players[i].AnswerTime / questionLength) * 100));
									networkGameStats.Stats[i].TotalScore = networkGameStats.Stats[i].TotalScore +
										(int)(players[i].Multiplier * ((1 - players[i].AnswerTime / questionLength) * 100));
									roundStats.Stats[i].QuestionsCorrect++;
                                    gameStats.Stats[i].QuestionsCorrect++;
									networkGameStats.Stats[i].QuestionsCorrect++;
								}
                                // Reset chain if the answer was wrong
                                if (players[i].isCorrect == false)
                                {
                                    // A wrong answer breaks the chain.
                                    players[i].Chain = 0;
                                }
                            }
                            // Not answering also breaks the chain.
                            if (players[i].hasAnswered == false)
                            {
                                players[i].Chain = 0;
                            }
                            // The chain grows by at most one per question, so clamping 11 back to
                            // 10 keeps it in the range 0–10 used for the avatar presets.
                            if (players[i].Chain == 11)
                            {
                                players[i].Chain = 10;
                            }
                        }
                    }
                    // Set even when no player is playing, so this block still runs only once.
                    scoresUpdated = true;
                }
            }
            // This runs on every EndQuestion call, not once, refreshing local players' derived
            // stats and awardments each frame of the end phase. Counts and players are read
            // through mathGame.playScreen.
            for (int i = 0; i < mathGame.playScreen.playersCount; i++)
            {
                if (players[i] != null && players[i].isPlaying == true && mathGame.playScreen.players[i].isLocal == true)
                {
                    mathGame.playScreen.players[i].Stats.Refresh();
                    mathGame.playScreen.players[i].Awardments.Refresh(mathGame, mathGame.playScreen.players[i]);
                }
            }
            // Lets the awardment screen know its data has been refreshed.
            mathGame.awardmentScreen.areAwardmentsRefreshed = true;
            // end once the end length has passed after question end
            if (questionTime > questionLength + endLength)
            {
                // Once the whole end phase has passed, the next question starts.
                ResetQuestion(mathGame);
            }
        }

        // Resets things at the end of a question
        public void ResetQuestion(MathGame mathGame)
        {
            // Clears the end-phase flags so EndQuestion starts from its first stage.
            isCorrectAnswerDisplayed = false;
            scoresUpdated = false;
            // Going past the tenth question opens a new level. Example: question 10 becomes 11,
            // round stats activate, questionNumber returns to 1 and level 2 gets a 5500 ms window
            // with the cue at 4900.
            questionNumber++;
            if (questionNumber == questionsPerLevel + 1)
            {
                roundStats.isActive = true;
                questionNumber = 1;
                levelNumber++;
                questionLength += 500;
				soundTime += 500;
				
            }
            // Level 6 is past the last level and triggers the end stats. No ChangeQuestion case
            // matches level 6, so the question and answer keep their previous values while the
            // choices are regenerated.
            if (levelNumber == 6)
            {
                gameStats.isActive = true;
				networkGameStats.isActive = true;
            }
			// Change numbering of questions
			questionInfo = "Round " + levelNumber + "/5  Question " + questionNumber + "/10";
			// The size is measured in the same font that draws the text.
			questionInfoSize = mathGame.Kootenay.MeasureString(questionInfo);
			// Centres on x = 640: a 300 px wide string starts at 490.
			questionInfoLocation = new Vector2(640 - questionInfoSize.X / 2, 610);
            // Restarts the clock; the pause, cue and end stages all count from here.
            questionTime = 0;
            areAnswersDisplayed = false;
            soundPlayed = false;
            // Clears each active player's answer state. Choice 4 lies outside the 0–3 choice
            // indices.
            for (int i = 0; i < playersCount; i++)
            {
                if (players[i] != null && players[i].isPlaying == true)
                {
                    players[i].Marker = null;
                    players[i].AnswerTab.isDisplayed = false;
                    players[i].isCorrect = false;
                    players[i].hasAnswered = false;
                    players[i].AnswerTime = 0;
                    players[i].Choice = 4;
                }
            }
            // Always generates a new question, even when a stats screen has just been activated.
            ChangeQuestion(levelNumber, mathGame);
        }

        /// <summary>
        /// Builds question, answer, and for hard level five SquareRootPosition, from difficulty and
        /// level, then fills the four choices. Random.Next upper bounds are exclusive throughout.
        /// </summary>
        public void ChangeQuestion(int level, MathGame mathGame)
		{
			// Easy questions
            //-----------------------------------------------------------------------------
            if (difficulty == 1)
			{
            //-----------------------------------------------------------------------------
                switch (level)
                {
                    // x + x = ?
                	case 1:
                        // Operands 6–11, so answers range from 12 to 22.
                        int one1 = rand.Next(6, 12); // Smaller so it'll be in a lower range
						int two1 = rand.Next(6, 12);
						answer = one1 + two1;
						question = one1.ToString() + " + " + two1.ToString() + " = ?";
						break;
                    
                    // x - x = ?
                    case 2:
                        // The minuend is the subtrahend plus 6–15, so the result is always 6–15
                        // and never negative.
                        int two2 = rand.Next(6, 12); // Smaller so it'll be in a lower range
						int one2 = two2 + rand.Next(6, 16);
						answer = one2 - two2;
						question = one2.ToString() + " - " + two2.ToString() + " = ?";
                        break;

                    // x * x = ?
                    case 3:
						// Factors 2–10 each.
						int one3 = rand.Next(2, 11);
						int two3 = rand.Next(2, 11);
						answer = one3 * two3;
						question = one3.ToString() + " * " + two3.ToString() + " = ?";
                        break;

                    // x / x = ?
                    case 4:
						// The dividend is built as divisor × quotient, so division is exact.
						// Example: 7 × 4 = 28, shown as "28 / 7".
						int two4 = rand.Next(2, 11);
						int one4 = two4 * rand.Next(2, 11);
						answer = one4 / two4;
						question = one4.ToString() + " / " + two4.ToString() + " = ?";
						break;

                    // x * x = ?
                    case 5:
						// Factors 5–12, a harder times table than level three.
						int one5 = rand.Next(5, 13);
						int two5 = rand.Next(5, 13);
						answer = one5 * two5;
						question = one5.ToString() + " * " + two5.ToString() + " = ?";
						break;

					// Levels outside 1–5 leave the previous question unchanged.
					default:
						break;
			  
				}
			}
            //-----------------------------------------------------------------------------
			// Medium questions
            //-----------------------------------------------------------------------------
			else if (difficulty == 2)
			{
            //-----------------------------------------------------------------------------
				switch (level)
				{
					// x + - x = ?
					case 1:
						// Operands 12–49. Subtraction can go negative, for example 20 - 35 = -15.
						int one1 = rand.Next(12, 50);
						int two1 = rand.Next(12, 50);
						// Next(0, 2) yields only 0 or 1, so the default branch below is never
						// taken.
						int opti1 = rand.Next(0, 2);
						string opts1;
						switch (opti1)
						{
							// x + x = ?
							case 0:
								answer = one1 + two1;
								opts1 = "+";
								break;

							// x - x = ?
							case 1:
								answer = one1 - two1;
								opts1 = "-";
								break;
							default:
								answer = 0;
								opts1 = "";
								break;
						}
						question = one1.ToString() + " " + opts1 + " " + two1.ToString() + " = ?";
						break;
					// x*x = ?
					case 2:
						int one2 = rand.Next(5, 13);
						int two2 = rand.Next(5, 13);
						answer = one2 * two2;
						question = one2.ToString() + " * " + two2.ToString() + " = ?";
						break;
					// x/x = ?
					case 3:
						// Divisor 5–10 and quotient 5–15, with exact division as in easy level
						// four.
						int two3 = rand.Next(5, 11);
						int one3 = two3 * rand.Next(5, 16);
						answer = one3 / two3;
						question = one3.ToString() + " / " + two3.ToString() + " = ?";
						break;
					// (x +- x) * x = ?
					case 4:
						// The bracket can be zero or negative when two4 ≥ one4. Example: (7-11) ×
						// 3 = -12.
						int one4 = rand.Next(7, 14);
						int two4 = rand.Next(4, 12);
						int thr4 = rand.Next(3, 11);
						int opti4 = rand.Next(0, 2);
						string opts4;
						switch (opti4)
						{
							// (x + x) * x = ?
							case 0:
								answer = (one4 + two4) * thr4;
								opts4 = "+";
								break;

							// (x - x) * x = ?
							case 1:
								answer = (one4 - two4) * thr4;
								opts4 = "-";
								break;
							default:
								answer = 0;
								opts4 = "";
								break;
						}
						// The operator inside the bracket has no surrounding spaces, for example
						// "(9+4) * 3 = ?".
						question = "(" + one4.ToString() + opts4 + two4.ToString() + ") * " + thr4.ToString() + " = ?";
						break;
					// (x +- x) * (x +- x) = ?
					case 5:
						// Each bracket's first number exceeds its second by 3–8 and 3–7, so both
						// differences are positive. Example: two5 4, one5 9, thr5 2, for5 7 gives
						// (9-4)×(7-2) = 25, or (9+4)×(7+2) = 117.
						int two5 = rand.Next(1, 13);
						int one5 = two5 + rand.Next(3, 9);
						int thr5 = rand.Next(1, 8);
						int for5 = thr5 + rand.Next(3, 8); 
						int opti5 = rand.Next(0, 2);
						int oper5 = rand.Next(0, 2);
						string opts5;
						string oppo5;
						switch (opti5)
						{
							// (x + x) * (x +- x) = ?
							case 0:
								if (oper5 == 0)
								{
									answer = (one5 + two5) * (for5 + thr5);
									opts5 = "+";
									oppo5 = "+";
								}
								else
								{
									answer = (one5 + two5) * (for5 - thr5);
									opts5 = "+";
									oppo5 = "-";
								}
								break;

							// (x - x) * (x +- x) = ?
							case 1:
								if (oper5 == 0)
								{
									answer = (one5 - two5) * (for5 + thr5);
									opts5 = "-";
									oppo5 = "+";
								}
								else
								{
									answer = (one5 - two5) * (for5 - thr5);
									opts5 = "-";
									oppo5 = "-";
								}
								break;
							default:
								answer = 0;
								opts5 = "";
								oppo5 = "";
								break;
						}
						// for5 is shown before thr5, matching the order in the calculation.
						question = "(" + one5.ToString() + opts5 + two5.ToString() + ") * (" + for5.ToString() 
							+ oppo5 + thr5.ToString() + ") = ?";
						break;
				}
			}
            //-----------------------------------------------------------------------------
            // Hard Questions
            //-----------------------------------------------------------------------------
			else if (difficulty == 3)
			{
            //-----------------------------------------------------------------------------
				switch (level)
				{
					// (x * x) + x = ?
					case 1:
						// Example: one1 7, two1 8, thr1 20 gives (7*8) + 20 = 76.
						int one1 = rand.Next(6, 15);
						int two1 = rand.Next(6, 10);
						int thr1 = rand.Next(13, 40);
						answer = one1 * two1 + thr1;
						question = "(" + one1.ToString() + "*" + two1.ToString() + ") + " + thr1.ToString() + " = ?";
						break;
					// x^2 + x^2 = ?
					case 2:
						// Bases 3–12. Example: 5 and 6 give 25 + 36 = 61.
						int one2 = rand.Next(3, 13);
						int two2 = rand.Next(3, 13);
						answer = one2 * one2 + two2 * two2;
						question = one2.ToString() + "^2 + " + two2.ToString() + "^2 = ?";
						break;
					// (x * x) + (x * x) = ?
					case 3:
						int one3 = rand.Next(6, 10);
						int two3 = rand.Next(5, 10);
						int thr3 = rand.Next(4, 13);
						int for3 = rand.Next(6, 13);
						// The products range from 30 to 81 and from 24 to 144.
						answer = one3 * two3 + thr3 * for3;
						question = "(" + one3.ToString() + "*" + two3.ToString() + ") + (" + thr3.ToString() + "*" 
							+ for3.ToString() + ") = ?";
						break;
					// (x * x) +- (x / x) = ?
					case 4:
						int one4 = rand.Next(6, 14);
						int two4 = rand.Next(6, 12);
						int for4 = rand.Next(6, 15);
						// thr4 is a multiple of for4, so thr4 / for4 is exact integer division.
						int thr4 = for4 * rand.Next(4, 13);
						int opti4 = rand.Next(0, 2);
						string opts4;
						switch (opti4)
						{
							// (x * x) + (x / x) = ?
							case 0:
								answer = one4 * two4 + thr4 / for4;
								opts4 = "+";
								break;

							// (x * x) - (x / x) = ?
							case 1:
								answer = one4 * two4 - thr4/ for4;
								opts4 = "-";
								break;
							default:
								answer = 0;
								opts4 = "";
								break;
						}
						question = "(" + one4.ToString() + "*" + two4.ToString() + ") " + opts4 + " (" + thr4.ToString() 
							+ "/" + for4.ToString() + ") = ?";
						break;
					// x^2 +- !(x*x) +- x = ?
					case 5:
						int one5 = rand.Next(6, 15);
						// two5 is a perfect square from 49 to 196. It is shown as a plain number
						// under the drawn root symbol, and its root is 7–14.
						int two5 = (int)System.Math.Pow(rand.Next(7, 15), 2);
						int thr5 = rand.Next(31, 89);
						int opti5 = rand.Next(0, 2);
						int oper5 = rand.Next(0, 2);
						string opts5;
						string oppo5;
						switch (opti5)
						{
							// x^2 + !(x*x) +- x = ?
							case 0:
								if (oper5 == 0)
								{
									// Example: one5 10, two5 81, thr5 40 with + then - gives 100 +
									// 9 - 40 = 69. Sqrt of a perfect square is whole, so the float
									// answer has no fraction.
									answer = (float)(one5 * one5 + System.Math.Sqrt(two5) + thr5);
									opts5 = "+";
									oppo5 = "+";
								}
								else
								{
									answer = (float)(one5 * one5 + System.Math.Sqrt(two5) - thr5);
									opts5 = "+";
									oppo5 = "-";
								}
								break;

							// x^2 - !(x*x) +- x = ?
							case 1:
								if (oper5 == 0)
								{
									answer = (float)(one5 * one5 - System.Math.Sqrt(two5) + thr5);
									opts5 = "-";
									oppo5 = "+";
								}
								else
								{
									answer = (float)(one5 * one5 - System.Math.Sqrt(two5) - thr5);
									opts5 = "-";
									oppo5 = "-";
								}
								break;
							default:
								answer = 0;
								opts5 = "";
								oppo5 = "";
								break;
						}
						// The two spaces after the first operator leave room for the root symbol
						// before two5.
						question = one5.ToString() + "^2 " + opts5 + "  " + two5.ToString() + oppo5 + " " + thr5.ToString() + " = ?";
						// x is the width of the text up to the first of those spaces plus the
						// question's x of 315. y is 247, slightly below the question's 230.
						SquareRootPosition = new Vector2(mathGame.SegoeUIMono.MeasureString(one5.ToString() + "^2 " + opts5 + " ").X + 315, 247);
						break;
				}
			}
            //-----------------------------------------------------------------------------
			// Answer Choices
            //-----------------------------------------------------------------------------
			answers = new string[4];
			// Holds distractors already chosen so GetAnswers can avoid repeats. Unfilled entries
			// are 0, so a candidate of 0 is always rejected.
			float[] otheranswers = new float[4];
			// The correct answer goes into a random slot 0–3.
			correctChoice = rand.Next(0, 4);
			for (int i = 0; i < 4; i++)
			{
				if (i == correctChoice)
				{
                    answers[i] = answer.ToString();
				}
				else
				{
					// The three other slots each get a distinct wrong value; the correct slot
					// stays 0 in otheranswers.
					otheranswers[i] = GetAnswers(answer, otheranswers, 0);
                    answers[i] = otheranswers[i].ToString();
				}
			}
        }

        // Recursion
        public static float GetAnswers(float correctAnswer, float[] otheranswers, int tries)
        {
            // Candidate = truncate(correct × (0.5 + r × tries)) with r in [0, 1). With tries 0 the
            // candidate is always half the answer: 17 gives 8. Each retry widens the range; at
            // tries 2 an answer of 20 gives 10–49. The sign of the answer carries over.
            float newAnswer = (int)(correctAnswer * (.5 + rand.NextDouble() * tries));
            // A candidate is accepted only if it is not already a distractor and is not the
            // correct value.
            if (otheranswers.Contains(newAnswer) == false && newAnswer != correctAnswer)
            {
                return newAnswer;
            }
            else
            {
                // Retries up to 30 times, raising tries each time so the candidate range grows.
                if (tries < 30)
                    return GetAnswers(correctAnswer, otheranswers, tries + 1);
                else
                {
                    // Fallback: step upward by 3–9 until the value is unique. Example: an answer
                    // of 0 yields 0 on every try, then reaches a value like 5 here.
                    do
                    {
                        newAnswer += rand.Next(3, 10);
                    } while (otheranswers.Contains(newAnswer) || newAnswer == correctAnswer);
                    return newAnswer;
                }
            }
        }

        /// <summary>
        /// Maps a controller to the ID of the player using it.
        /// </summary>
        public int IdFromController(PlayerIndex ControllerIndex)
        {
            foreach (Player player in players)
            {
				if (player != null && player.PlayerIndex == ControllerIndex)
                {
                    return player.ID;
                }
            }
            // Returns 4 when no non-null player uses that controller.
            return 4;
        }
    }
}
