/*
 * Shows the awardments screen and saves the awardments collection. Update refreshes stats and
 * awardments for each seated player once, while areAwardmentsRefreshed is false, then moves the
 * cursor and returns to the menu when B is let go. Draw lays out the background, each player's
 * gamertag and achieved trophy icons, the text of any selected trophy and the cursor. Save writes
 * mathGame.awardmentsCollection through the shared save device when needSaving is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using EasyStorage;
using System.IO;

namespace XboxMathGames
{
    public class AwardmentScreen
    {
        /// <summary>
        /// While areAwardmentsRefreshed is false, the next Update recomputes; StatScreen.Update
        /// sets it back to false after refreshing stats. needSaving is not set in the constructor,
        /// so it starts false until something outside sets it.
        /// </summary>
        public bool areAwardmentsRefreshed, needSaving;
        public AwardmentCursor Cursor;
        public AwardmentScreen()
        {
            areAwardmentsRefreshed = false;
            Cursor = new AwardmentCursor();
        }

        public void Update(MathGame mathGame)
        {
            int i;
            if (!areAwardmentsRefreshed)
            {
                // Slots 0 to playersCount-1 are indexed directly, so they must all hold players;
                // Draw instead skips null slots. Stats are refreshed before awardments for each
                // player.
                for (i = 0; i < mathGame.playScreen.playersCount; i++)
                {
                    mathGame.playScreen.players[i].Stats.Refresh();
                    mathGame.playScreen.players[i].Awardments.Refresh(mathGame, mathGame.playScreen.players[i]);
                    mathGame.playScreen.players[i].Awardments.Refresh(mathGame, mathGame.playScreen.players[i]);
                }
                areAwardmentsRefreshed = true;
            }
            Cursor.Update(mathGame);
            // The menu opens on the frame B goes from pressed to released, so one press switches
            // screens once.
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
            spriteBatch.Draw(mathGame.AwardmentBackGround, new Vector2(0), Color.White);
            foreach (Player p in mathGame.playScreen.players)
            {
                if (p != null)
                {
                    // Rows are 120 pixels apart by player ID: ID 0 at y 181, ID 1 at y 301.
                    spriteBatch.DrawString(mathGame.Pericles, p.Gamer.Gamertag, new Vector2(90, 181 + 120 * p.ID), Color.Black);
                    for (int i = 0; i < Awardments.numberOfAwardments; i++)
                    {
                        if (p.Awardments.Trophies[i].Achieved)
                        {
                            spriteBatch.Draw(mathGame.Awardments, p.Awardments.Trophies[i].Location, p.Awardments.Trophies[i].Source, Color.White);
                            if (p.Awardments.Trophies[i].isSelected)
                            {
                                // Trophy text always goes at the fixed point (207, 93), whichever
                                // player owns the selected trophy.
                                spriteBatch.DrawString(mathGame.Pericles18, Awardments.TrophyText[i], new Vector2(207, 93), Color.Black);
                            }
                        }
                    }
                }
            }
            //draw cursor
            Cursor.Draw(mathGame, spriteBatch);
        }

        public void Save(MathGame mathGame)
        {
            //saving awardments
            if (needSaving)
            {
                try
                {
                    // The flag is cleared once the write is queued, not when it finishes. If the
                    // device isn't ready, or the call throws and the empty catch swallows it,
                    // needSaving stays true and a later Save call tries again.
                    if (Global.SaveDevice.IsReady)
                    {
                        Global.SaveDevice.SaveAsync
                            (Global.containerName,
                            Global.fileName_awardments,
                            stream =>
                            {
                                using (BinaryWriter writer = new BinaryWriter(stream))
                                {
                                    mathGame.awardmentsCollection.Save(writer);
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
