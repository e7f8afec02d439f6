using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XboxMathGames
{
    public class HighScoreScreen
    {
        private TopScoreEntry[] page; //Holds high scores
        private int pageIndex; //Holds the page on the high score list that is being viewed at the moment
        /// <summary>
        /// Values 0-3 are the normal score tables. Values 4-13 are the secret lists, each labelled
        /// by secretStats[list - 4].
        /// </summary>
        private int list; //Determines the difficulty level
        private bool needsRefresh; //Quick flag to show that the page needs to refresh

        /// <summary>
        /// Holds one label per list from 4 to 13, so its length must match that range.
        /// </summary>
        private string[] secretStats = new string[10];
        

        public HighScoreScreen(TopScoreListContainer mScores, int difficulty)
        {
            secretStats[0] = "Questions Answered";
            secretStats[1] = "Questions Correct";
            secretStats[2] = "Highest Score";
            secretStats[3] = "Games Played";
            secretStats[4] = "Games Won";
            secretStats[5] = "Level";
            secretStats[6] = "Average Answer Time";
            secretStats[7] = "Total Answer Time";
            secretStats[8] = "Skill";
            secretStats[9] = "Percentage Correct";

            list = difficulty; //Get the difficulty score chosen by the menu
            page = new TopScoreEntry[10]; //Initialize for all the scores that need to be held throughout the program
            pageIndex = 0; 
            mScores.fillPageFromFullList(list, pageIndex, page); //Populates this score page with values from the full score list
        }

        /// <summary>
        /// Input is edge-triggered. The stick counts only on the frame it crosses 0.2, a D-pad
        /// direction only on its first pressed frame, and B only on release.
        /// </summary>
        public void Update(MathGame mathGame, TopScoreListContainer mScores)
        {
            //If they press back, return to the menu
            if (mathGame.CurrentPad.Buttons.B == ButtonState.Released && mathGame.OldPad.Buttons.B == ButtonState.Pressed)
            {
                mathGame.gameState = GameState.Menu;
                mathGame.menuScreen.Mode = MenuMode.Main;
            }

            //Changes the difficulty level (to change between expert, moderate, etc)
            if (mathGame.CurrentPad.ThumbSticks.Left.X < -0.2f && mathGame.OldPad.ThumbSticks.Left.X >= -0.2f || (mathGame.CurrentPad.DPad.Left == ButtonState.Pressed && mathGame.OldPad.DPad.Left == ButtonState.Released))
            {
                if (list > 0) //Checks to see if list is positive in order to prevent it from going into the negatives
                {
                    list--;
                    pageIndex = 0;
                    mathGame.soundBank.PlayCue("LeaderboardScrollSideways");
                }
                needsRefresh = true;
            }
            else if (mathGame.CurrentPad.ThumbSticks.Left.X > 0.2f && mathGame.OldPad.ThumbSticks.Left.X <= 0.2f || (mathGame.CurrentPad.DPad.Right == ButtonState.Pressed && mathGame.OldPad.DPad.Right == ButtonState.Released))
            {
                // Only player 0 with one of the listed gamertags can move past list 3, and never
                // past 13.
                if (list < 3 ||
                    list < 13 &&
                    (mathGame.playScreen.players[0].Gamer.Gamertag == "PriroTroStudios" || mathGame.playScreen.players[0].Gamer.Gamertag == "DevTester One" || mathGame.playScreen.players[0].Gamer.Gamertag == "DevTester2")) //Checks to see if player is the developer in order to provide secret statistics and prevent it from going past the last list
                {
                    list++;
                    pageIndex = 0;
                    mathGame.soundBank.PlayCue("LeaderboardScrollSideways");
                }
                needsRefresh = true;
            }

            //Moves between pages on the list (30->40, 40->30, etc)
            if (mathGame.CurrentPad.ThumbSticks.Left.Y < -0.2f && mathGame.OldPad.ThumbSticks.Left.Y >= -0.2f || (mathGame.CurrentPad.DPad.Down == ButtonState.Pressed && mathGame.OldPad.DPad.Down == ButtonState.Released))
            {
                // Ceiling division gives the page count. For example, 25 entries give (25 + 9) /
                // 10 = 3 pages, with a last index of 2. An empty list gives -1, so the page never
                // moves.
                if (pageIndex < (mScores.getFullListSize(list) + 9) / 10 - 1) //Checks to see if this player has played enough to warrant pages
                {
                    pageIndex++;
                    mScores.fillPageFromFullList(list, pageIndex, page); //Fills next page
                    mathGame.soundBank.PlayCue("LeaderboardScrollSideways");
                }
                needsRefresh = true;
            }
            else if (mathGame.CurrentPad.ThumbSticks.Left.Y > 0.2f && mathGame.OldPad.ThumbSticks.Left.Y <= 0.2f || (mathGame.CurrentPad.DPad.Up == ButtonState.Pressed && mathGame.OldPad.DPad.Up == ButtonState.Released))
            {
                if (pageIndex > 0) //Checks to see if they're on the first page to prevent infinite scrolling
                {
                    pageIndex--;
                    mScores.fillPageFromFullList(list, pageIndex, page); //Fills next page
                    mathGame.soundBank.PlayCue("LeaderboardScrollSideways");
                }
                needsRefresh = true;
            }
            if (needsRefresh)
                mScores.fillPageFromFullList(list, pageIndex, page);
        }

        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            // Lists 4 and up reuse background 1.
            if (list < 4)
                spriteBatch.Draw(mathGame.ScoreBackground[list], new Vector2(0), Color.White);
            else
            //If the developer is playing, show secret statistics
                spriteBatch.Draw(mathGame.ScoreBackground[1], new Vector2(0), Color.White);
            float rankIndicatorPos = 317, gamertagPos = 485, scorePos = 965;
            int heightMod = 153;
            int heightModifier = 50;
            foreach (TopScoreEntry entry in page) //Draws the current page of the high score table
            {
                if (entry != null)
                {
                    // Scores are right-aligned by drawing them at the column's right edge minus
                    // their measured width.
                    int scoreTextLength = (int)mathGame.Pericles.MeasureString(entry.Score.ToString()).X;
                    // List 3 uses a wider four-column layout that adds a level name.
                    if (list == 3)
                    {
                        float rankPos = 124, gamePos = 297, mathletePos = 605, scorePosTotal = 1147;
                        string level = "";
                        // Takes the first level whose upper boundary is above the score, so
                        // mathLevelBoundaries needs NumberOfLevels + 1 entries. A score at or past
                        // the last boundary leaves the level blank.
                        for(int i = 0; i < MathleteLevels.NumberOfLevels; i++)
                        {
                            if (entry.Score < MathleteLevels.mathLevelBoundaries[i + 1])
                            {
                                level = MathleteLevels.mathleteLevels[i];
                                break;
                            }
                        }
                        spriteBatch.DrawString(mathGame.Pericles, entry.RankAtLastPageFill.ToString(), new Vector2(rankPos, heightMod), Color.Black);
                        spriteBatch.DrawString(mathGame.Pericles, entry.Gamertag.ToString(), new Vector2(gamePos, heightMod), Color.Black);
                        spriteBatch.DrawString(mathGame.Pericles, level, new Vector2(mathletePos, heightMod), Color.Black);
                        spriteBatch.DrawString(mathGame.Pericles, entry.Score.ToString(), new Vector2(scorePosTotal - scoreTextLength, heightMod), Color.Black);
                    }
                    else
                    {
                        spriteBatch.DrawString(mathGame.Pericles, entry.RankAtLastPageFill.ToString(), new Vector2(rankIndicatorPos, heightMod), Color.Black);
                        spriteBatch.DrawString(mathGame.Pericles, entry.Gamertag.ToString(), new Vector2(gamertagPos, heightMod), Color.Black);
                        spriteBatch.DrawString(mathGame.Pericles, entry.Score.ToString(), new Vector2(scorePos - scoreTextLength, heightMod), Color.Black);
                    }
                }
                // Advances even for empty slots so that each rank keeps its fixed row at 153, 203,
                // ... 603.
                heightMod += heightModifier;
            }
            if (list > 3)
            {
                // The brown copy goes one pixel down-right first and ends up beneath the violet
                // one as a drop shadow.
                spriteBatch.DrawString(mathGame.Pericles, secretStats[list - 4], new Vector2(321, 641), Color.Brown);
                spriteBatch.DrawString(mathGame.Pericles, secretStats[list - 4], new Vector2(320, 640), Color.BlueViolet);
            }
        }
    }
}
