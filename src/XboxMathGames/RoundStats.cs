/*
 * Collects one Stats per player at construction and draws them as a table on the round stats box.
 * Four labelled rows run down the left and each player gets a 200-pixel column. Gamertags are
 * copied at construction, and in a network round Draw shows those copies rather than the current
 * players' tags.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxMathGames
{
    //Figures of each player for one round, shown in the round stats box after the round's last question
    public class RoundStats
    {
        private PlayScreen playScreen;

        public bool isActive;

        public List<Stats> Stats;
        /// <summary>
        /// The array holds at most four players.
        /// </summary>
        public string[] playerTags = new string[4];

        private static string[] labels = { "Answered", "Correct", "Avg Time", "Score" };

        public RoundStats(PlayScreen playScreen)
        {
            this.playScreen = playScreen;
            Stats = new List<Stats>();

            for (int a = 0; a < playScreen.playersCount; a++)
            {
                Stats.Add(new Stats(playScreen.players[a].Gamer));
                playerTags[a] = playScreen.players[a].Gamer.Gamertag;
            }
        }

        public void Draw(SpriteBatch spriteBatch, MathGame mathGame, bool network)
        {
            spriteBatch.Draw(mathGame.RoundStatsBox, new Vector2(140, 160), Color.White);
            for (int row = 0; row < labels.Length; row++)
            {
                spriteBatch.DrawString(mathGame.Pericles, labels[row], new Vector2(170, 240 + row * 50), Color.Black);
            }
            // Only as many columns as both the current player count and Stats allow are drawn, so
            // a player beyond either count gets no column.
            for (int a = 0; a < Math.Min(playScreen.playersCount, Stats.Count); a++)
            {
                int posX = 400 + a * 200;
                string tag = network ? playerTags[a] : playScreen.players[a].Gamer.Gamertag;
                // Tags are cut to their first eight characters.
                spriteBatch.DrawString(mathGame.Pericles, tag.Substring(0, Math.Min(8, tag.Length)), new Vector2(posX, 180), Color.Black);
                spriteBatch.DrawString(mathGame.Pericles, Stats[a].QuestionsAnswered.ToString(), new Vector2(posX, 240), Color.Black);
                spriteBatch.DrawString(mathGame.Pericles, Stats[a].QuestionsCorrect.ToString(), new Vector2(posX, 290), Color.Black);
                // AverageAnswerTime is divided by 1000 and rounded to two places with no fixed
                // format, so 1500 shows as 1.5.
                spriteBatch.DrawString(mathGame.Pericles, Math.Round(Stats[a].AverageAnswerTime / 1000.0, 2).ToString(), new Vector2(posX, 340), Color.Black);
                spriteBatch.DrawString(mathGame.Pericles, Stats[a].TotalScore.ToString(), new Vector2(posX, 390), Color.Black);
            }
        }
    }
}
