/*
 * Shows one column of statistics per player slot and saves the statistics collection. Update
 * refreshes each seated player's stats once per visit, while isSkillRefreshed is false. It also
 * clears the awardment screen's refreshed flag so that screen recomputes from the new stats, and
 * returns to the menu when B is released. Draw writes the column values and a level progress bar.
 * Save queues a write of mathGame.statsCollection through the shared save device while needSaving
 * is set.
 */
#region Using
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using EasyStorage;
using System.IO;
#endregion

namespace XboxMathGames
{
    //this class handles the player statistics screen drawing and updating
    public class StatScreen
    {
        /// <summary>
        /// While isSkillRefreshed is false, the next Update refreshes the stats again. It is only
        /// set false in the constructor here.
        /// </summary>
        public bool isSkillRefreshed;
        public bool needSaving;
        public StatScreen()
        {
            isSkillRefreshed = false;
        }

        public void Update(MathGame mathGame)
        {
            int i;
            if (!isSkillRefreshed)
            {
                for (i = 0; i < mathGame.playScreen.playersCount; i++)
                {
                    mathGame.playScreen.players[i].Stats.Refresh();
                }
                isSkillRefreshed = true;
                // The awardment screen must recompute after stats change, so its flag is cleared
                // here.
                mathGame.awardmentScreen.areAwardmentsRefreshed = false;
            }
            if (mathGame.CurrentPad.Buttons.B == ButtonState.Released)
            {
                if (mathGame.OldPad.Buttons.B == ButtonState.Pressed)
                {
                    mathGame.gameState = GameState.Menu;
                }
            }
        }
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            spriteBatch.Draw(mathGame.StatBackground, new Vector2(0), Color.White);
            // Columns start at x 410 and step 200 pixels per slot; rows start at y 120 and step 50
            // pixels.
            int Initial_x = 410;
            int x, y, d_x = 200, d_y = 50;
            foreach (Player p in mathGame.playScreen.players)
            {
                y = 120;
                if (p != null)
                {
                    // Gamertags are cut to at most 8 characters to fit a column.
                    spriteBatch.DrawString(mathGame.Pericles, p.Gamer.Gamertag.Substring(0, Math.Min(8, p.Gamer.Gamertag.Length)), new Vector2(Initial_x, y), Color.Black);
                    y += d_y;
                    spriteBatch.DrawString(mathGame.Pericles, p.Stats.GamesPlayed.ToString(), new Vector2(Initial_x, y), Color.Black);
                    y += d_y;
                    spriteBatch.DrawString(mathGame.Pericles, p.Stats.GamesWon.ToString(), new Vector2(Initial_x, y), Color.Black);
                    y += d_y;
                    spriteBatch.DrawString(mathGame.Pericles, p.Stats.QuestionsAnswered.ToString(), new Vector2(Initial_x, y), Color.Black);
                    y += d_y;
                    // Without this guard, decimal division by a zero QuestionsAnswered would
                    // throw. Otherwise the value is a percentage: 7 correct of 9 gives 77.777… and
                    // is shown as 77.78.
                    if (p.Stats.QuestionsCorrect == 0 || p.Stats.QuestionsAnswered == 0)
                    {
                        spriteBatch.DrawString(mathGame.Pericles, "0", new Vector2(Initial_x, y), Color.Black);
                    }
                    else
                    {
                        spriteBatch.DrawString(mathGame.Pericles, Math.Round((decimal)p.Stats.QuestionsCorrect / p.Stats.QuestionsAnswered * 100, 2).ToString(), new Vector2(Initial_x, y), Color.Black);
                    }
                    y += d_y;
                    // The time is divided by 1000 and rounded to two decimals, so 2346 shows as
                    // 2.35. Decimal Math.Round rounds exact midpoints to even.
                    spriteBatch.DrawString(mathGame.Pericles, Math.Round((decimal)(p.Stats.AverageAnswerTime / 1000.0), 2).ToString(), new Vector2(Initial_x, y), Color.Black);
                    y += d_y;
                    spriteBatch.DrawString(mathGame.Pericles, p.Stats.HighestScore.ToString(), new Vector2(Initial_x, y), Color.Black);
                    y += d_y;
                    spriteBatch.DrawString(mathGame.Pericles, p.Stats.TotalScore.ToString(), new Vector2(Initial_x, y), Color.Black);
                    y += d_y;
                    spriteBatch.DrawString(mathGame.Pericles, Math.Round((decimal)(p.Stats.Skill), 2).ToString(), new Vector2(Initial_x, y), Color.Black);
                    y += d_y;
                    // The bar is Progress × 200 pixels wide, so 0.5 gives 100 pixels. The source
                    // rectangle has the same width, so the bar is cropped, not stretched. The
                    // source row is 47 × column index: x 410 uses row 0, x 610 row 47 and x 810
                    // row 94.
                    spriteBatch.Draw(mathGame.LevelProgressBars, new Rectangle(Initial_x - 10, 564, (int)(p.Stats.Progress * 200), 47), new Rectangle(0, (47 * (Initial_x - 410) / 200), (int)(p.Stats.Progress * 200), 47), Color.White);
                    // After nine steps y is 570, so the level number lands on the bar drawn from y
                    // 564.
                    spriteBatch.DrawString(mathGame.Pericles, p.Stats.Level.ToString(), new Vector2(Initial_x, y), Color.Black);
                }
                // x advances for null slots too, so each player keeps the column of its slot.
                Initial_x += d_x;
            }
        }

        public void Save(MathGame mathGame)
        {
            //saving statistics
            if (needSaving)
            {
                try
                {
                    // As in AwardmentScreen.Save, the flag clears once the write is queued. A
                    // device that isn't ready, or an exception swallowed by the catch, leaves
                    // needSaving true so a later call tries again.
                    if (Global.SaveDevice.IsReady)
                    {
                        Global.SaveDevice.SaveAsync
                            (Global.containerName,
                            Global.fileName_statistics,
                            stream =>
                            {
                                using (BinaryWriter writer = new BinaryWriter(stream))
                                {
                                    mathGame.statsCollection.Save(writer);
                                    writer.Close();
                                }
                            });
                        needSaving = false;
                    }
                }
                catch
                {

                }
            }
        }
    }
}
