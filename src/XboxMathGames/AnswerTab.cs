/*
 * Holds one small tab sprite, cut from the AnswerChoice sheet by ID, which Change places beneath
 * an answer choice and resets. While isDisplayed is set, Update raises the drawn copy over 400 ms
 * of game time and Draw renders it. Location keeps the resting spot, so the rise is always
 * measured from there.
 */
using System;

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
    public class AnswerTab
    {
        public int ID;
        public int Choice;
        public int Elevation;

        public Rectangle Source;
        public Rectangle Location;
        public Rectangle DrawLocation;

        public float Progress;

        public bool isDisplayed;

        public AnswerTab(int id)
        {
            ID = id;

            // Each ID takes the next 20-pixel column of the sheet, so ID 2 reads x 40 to 60.
            Source = new Rectangle(20 * ID, 0, 20, 25);
        }
        /// <summary>
        /// Resetting Progress and Elevation here makes the rise start again from the resting spot
        /// each time the tab moves to a new choice.
        /// </summary>
        public void Change(int choice)
        {
            Choice = choice;

            Progress = 0;
            Elevation = 0;

            // Tabs sit 20 pixels apart within a choice, and choices are 174 pixels apart; for ID 2
            // and choice 1, x = 343 + 40 + 174 = 557.
            Location = new Rectangle(343 + 20 * ID + 174 * Choice, 418, 20, 25);
            DrawLocation = new Rectangle(343 + 20 * ID + 174 * Choice, 418, 20, 25);
        }
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            if (isDisplayed)
            {
                spriteBatch.Draw(mathGame.AnswerChoice, DrawLocation, Source, Color.White);
            }
        }
        public void Update(GameTime gameTime)
        {

            if (isDisplayed)
            {
                // Progress adds the milliseconds part of the frame time and stops at 400, so the
                // tab stops rising after 400 ms.
                Progress = MathHelper.Clamp(Progress += gameTime.ElapsedGameTime.Milliseconds, 0, 400);

                // At most 400 / 16 = 25 pixels, the tab's own height; after 160 ms the tab is
                // drawn 10 pixels above Location.
                Elevation = (int)(Progress / 16);
                DrawLocation.Y = Location.Y - Elevation;
            }            
        }
    }
}
