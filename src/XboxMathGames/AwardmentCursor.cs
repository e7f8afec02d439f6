/*
 * Moves a cursor over the awardments grid with the left stick or the d-pad, using one row per
 * signed-in player and Columns trophy positions. It marks the trophy under the cursor as selected.
 * A move registers only on the frame the stick crosses 0.2 or a button goes down, found by
 * comparing CurrentPad with OldPad, so holding the input steps once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XboxMathGames
{
    //Moves over the trophy grid of the awardments screen: a row per player, a column per trophy position
    public class AwardmentCursor
    {
        public int Row;
        public int Column;
        public static int Columns = 11;

        public void Update(MathGame mathGame)
        {
            GamePadState pad = mathGame.CurrentPad, old = mathGame.OldPad;
            if (pad.ThumbSticks.Left.X > 0.2f && old.ThumbSticks.Left.X <= 0.2f || pad.DPad.Right == ButtonState.Pressed && old.DPad.Right == ButtonState.Released)
                Column = (Column + 1) % Columns;
            else if (pad.ThumbSticks.Left.X < -0.2f && old.ThumbSticks.Left.X >= -0.2f || pad.DPad.Left == ButtonState.Pressed && old.DPad.Left == ButtonState.Released)
                Column = (Column + Columns - 1) % Columns;
            if (pad.ThumbSticks.Left.Y < -0.2f && old.ThumbSticks.Left.Y >= -0.2f || pad.DPad.Down == ButtonState.Pressed && old.DPad.Down == ButtonState.Released)
                Row++;
            else if (pad.ThumbSticks.Left.Y > 0.2f && old.ThumbSticks.Left.Y <= 0.2f || pad.DPad.Up == ButtonState.Pressed && old.DPad.Up == ButtonState.Released)
                Row--;
            // With no players, Max keeps rows at 1, which avoids a modulo by zero and holds Row at
            // 0. With two players, Row -1 becomes (-1 + 2) % 2 = 1.
            int rows = System.Math.Max(1, mathGame.playScreen.playersCount);
            Row = (Row + rows) % rows;

            //Select the trophies under the cursor
            for (int i = 0; i < mathGame.playScreen.playersCount; i++)
            {
                Player p = mathGame.playScreen.players[i];
                if (p != null && p.Awardments != null)
                {
                    foreach (Awardment trophy in p.Awardments.Trophies)
                    {
                        // A trophy is selected when its player's ID equals Row, so rows follow
                        // player IDs rather than list order. Every other trophy is cleared on each
                        // frame.
                        trophy.isSelected = p.ID == Row && trophy.Position == Column;
                        trophy.Update();
                    }
                }
            }
        }

        public void Draw(MathGame mathGame, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(mathGame.AwardmentCursor, new Vector2(360 + 70 * Column, 160 + 120 * Row), Color.White);
        }
    }
}
