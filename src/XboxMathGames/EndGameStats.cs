using System;
using System.Linq;
using System.Collections.Generic;


using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

namespace XboxMathGames
{
    /// <summary>
    /// Reveals six stat rows one after another, each counting up, with one 200-pixel column per
    /// player.
    /// </summary>
    public class EndGameStats
    {
        private PlayScreen playScreen;

        public bool isActive;

        public List<Stats> Stats;
        public TextManagement TextManager;

        private bool TextCreated;

        public bool NewItem = true;

        public double TimeElapsed;
        private int ListPosition;
        private int oneY = 290;

        /// <summary>
        /// Max holds each row's count duration in ms, the largest over all players. Times holds the
        /// cumulative time at which each row finishes.
        /// </summary>
        private double[] Max = new double[6];
        private double[] Times = new double[6];

        private bool endGameAvatars = true;

        public EndGameStats(PlayScreen playScreen)
        {
            this.playScreen = playScreen;
            Stats = new List<Stats>();

            for (int a = 0; a < playScreen.playersCount; a++)
            {
                // Stats[a] belongs to players[a], and every loop below relies on that shared
                // index.
                Stats.Add(new Stats(playScreen.players[a].Gamer));
            }

            TextManager = new TextManagement();        
        }
        public void Update(MathGame mathGame, GameTime gameTime, bool isNetwork)
        {
            // This adds the milliseconds of each frame, so TimeElapsed is the total ms since this
            // screen started.
            TimeElapsed += gameTime.ElapsedGameTime.Milliseconds;

            if (endGameAvatars)
            {
                endGameAvatars = false;

                //Work out pos of score and create new gamer with in that position
                List<int> scoresList = new List<int>();

                for (int a = 0; a < playScreen.playersCount; a++)
                {
                    scoresList.Add(playScreen.players[a].Score);
                }

                scoresList.Sort(); 
                scoresList.Reverse();

                for (int a = 0; a < playScreen.playersCount; a++)
                {
                    // The list is sorted in descending order, so IndexOf finds the first match.
                    // Tied players therefore share the better rank.
                    int rank = scoresList.IndexOf(playScreen.players[a].Score);
                    //tied players share a rank but each stands in a place of their own
                    int place = rank;
                    for (int b = 0; b < a; b++)
                    {
                        if (playScreen.players[b].Score == playScreen.players[a].Score) place++;
                    }

                    if (playScreen.players[a].avatarDescription != null && playScreen.players[a].avatarDescription.IsValid)
                    {
                        // The camera looks straight along -Z at x = 1.5 - (place+1)*0.6. Place 0
                        // gives 0.9 and place 3 gives -0.9.
                        playScreen.players[a].avatarRenderer.View = Matrix.CreateLookAt(new Vector3(1.5f - ((place+1) * 0.6f), 0.3f, 3.5f), new Vector3(1.5f - ((place + 1) * 0.6f), 0.3f, 0.0f), Vector3.Up);

                        // Players ranked above 3 keep their current animation.
                        if (rank == 0)
                        {
                            playScreen.players[a].avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
                        }

                        if (rank == 1)
                        {
                            playScreen.players[a].avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Clap);
                        }

                        if (rank == 2)
                        {
                            playScreen.players[a].avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.MaleSurprised);
                        }

                        if (rank == 3)
                        {
                            playScreen.players[a].avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.MaleIdleShiftWeight);
                        }
                    }

                }

            }

            if (!TextCreated)
            {
                for (int a = 0; a < playScreen.playersCount; a++)
                {
                    Stats[a].Refresh();

                    // 25 questions take one second to count, so 50 answered gives 2000 ms.
                    if ((Stats[a].QuestionsAnswered / 25d) * 1000 > Max[0]) Max[0] = (Stats[a].QuestionsAnswered / 25d) * 1000;
                    if ((Stats[a].PercentageCorrect / 30d) * 1000 > Max[1]) Max[1] = (Stats[a].PercentageCorrect / 30d) * 1000;

                    Max[2] = 1 * 1000;
                    if (Stats[a].TotalScore / 2 > Max[3]) Max[3] = Stats[a].TotalScore / 2;
                    if (Stats[a].TotalScore / 5 > Max[4]) Max[4] = Stats[a].TotalScore / 5;

                    Max[5] = 1 * 1000;
                }

                // Times[a] = Max[0] + ... + Max[a]. It is built with +=, so it must run only once.
                for (int a = 0; a < Max.Length; a++)
                {
                    for (int b = 0; b < a+1; b++)
                    {
                        Times[a] += Max[b];
                    }
                }

                TextCreated = true;
            }

            // At most one new row starts per frame, because break stops at the first finish time
            // already passed.
            for (int a = ListPosition; a < Max.Length; a++)
            {
                if (TimeElapsed > Times[a])
                {
                    ListPosition = a + 1;                  
                    NewItem = true;
                    break;
                }
            }

            // NewItem starts true, so row 0 is created on the first update.
            if (NewItem)
            {
                int space = 200;
                int singleY = 50;

                // Rows start 50 below the gamertag line at y 290, so the first row is at 340.
                oneY += singleY;

                for (int a = 0; a < playScreen.playersCount; a++)
                {
                    int posX = 400 + 8 + a * space;

                    switch (ListPosition)
                    {
                        case 0: // questions Answered
                            TextManager.CreateNewCount(0, Stats[a].QuestionsAnswered, mathGame.Pericles, new Vector2(posX, oneY), Color.Orange, Color.Black, (Stats[a].QuestionsAnswered / 25d) * 1000, true);
                            break;
                        case 1: // percentage correct
                            // PercentageCorrect/3*100 equals the /30*1000 used for Max[1]. For
                            // example, 60% counts for 2000 ms.
                            TextManager.CreateNewCount(0, (int)Stats[a].PercentageCorrect, mathGame.Pericles, new Vector2(posX, oneY), Color.Orange, Color.Black, (Stats[a].PercentageCorrect / 3d) * 100, true);
                            break;
                        case 2: // average answer time
                            TextManager.CreateNewCount(0d, mathGame.playScreen.gameStats.Stats[a].AverageAnswerTime / 1000d, mathGame.Pericles, new Vector2(posX, oneY), Color.Orange, Color.Black, 1 * 1000d, true);
                            break;
                        case 3: // score on gamer
                            TextManager.CreateNewCount(0, Stats[a].TotalScore, mathGame.Pericles, new Vector2(posX, oneY), Color.Orange, Color.Black, Stats[a].TotalScore / 2d, true);
                            break;
                        case 4: // score to add on
                            // Counts from the player's stored total up to that total plus this
                            // game's score.
                            TextManager.CreateNewCount(playScreen.players[a].Stats.TotalScore, playScreen.players[a].Stats.TotalScore + Stats[a].TotalScore, mathGame.Pericles, new Vector2(posX, oneY), Color.Orange, Color.Black, Stats[a].TotalScore / 5d, true);
                            break;
                        case 5: // new level
                            // Start and end are the same level, so the value shows without
                            // counting.
                            TextManager.CreateNewCount(playScreen.players[a].Stats.Level, playScreen.players[a].Stats.Level, mathGame.Pericles, new Vector2(posX, oneY), Color.Orange, Color.Black, 1 * 1000d, true);
                            break;                          
                        default:
                            break;
                    }
                }

                NewItem = false;
            }


            TextManager.Update(mathGame, gameTime);

        }
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            spriteBatch.Draw(mathGame.EndGameStats, new Vector2(), Color.White);

            for (int a = 0; a < mathGame.playScreen.playersCount; a++)
            {
                int posX = 400 + 8 + a * 200;

                // Gamertags are cut to 8 characters to fit the column. The x position matches the
                // stat columns.
                spriteBatch.DrawString(mathGame.Pericles, mathGame.playScreen.players[a].Gamer.Gamertag.Substring(0, Math.Min(8, mathGame.playScreen.players[a].Gamer.Gamertag.Length)), new Vector2(posX, 290), Color.Black);

            }

            TextManager.Draw(spriteBatch, mathGame);
        }
    }
}
