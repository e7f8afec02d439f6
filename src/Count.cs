/*
 * Animates a number from its start value to its end value over Length milliseconds of game time,
 * and blends its drawing colour at the same rate. Update must run each frame before Draw. Once
 * progress reaches 1, the number and colour snap to their end values and Finished is set. Remove
 * is also set unless Remains is true, and the owner is left to drop the object.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxMathGames
{
    //A number that counts from its start to its end over Length milliseconds while its colour blends
    public class Count
    {
        private double StartNumber, EndNumber, CurrentNumber;
        private bool isDecimal;
        private SpriteFont Font;
        private Vector2 Location;
        private Color StartColour, EndColour, CurrentColour;
        public double Length, ElapsedTime, Progress;
        public bool Remains, Remove, Finished;
        public Count(int startNumber, int endNumber, SpriteFont font, Vector2 location, Color startColour, Color endColour, double length, bool remains)
            : this((double)startNumber, (double)endNumber, font, location, startColour, endColour, length, remains)
        {
            // This runs after the chained constructor has set isDecimal to true, so integer counts
            // are shown without decimal places.
            isDecimal = false;
        }
        public Count(double startNumber, double endNumber, SpriteFont font, Vector2 location, Color startColour, Color endColour, double length, bool remains)
        {
            StartNumber = startNumber; EndNumber = endNumber; Font = font; Location = location;
            StartColour = startColour; EndColour = endColour; Length = length; Remains = remains;
            isDecimal = true; Remove = false; Finished = false;
            CurrentNumber = StartNumber; CurrentColour = StartColour; ElapsedTime = 0; Progress = 0;
        }
        public void Update(MathGame mathGame, GameTime gameTime)
        {
            ElapsedTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            // A zero or negative Length finishes on the first Update rather than dividing by zero.
            Progress = Length > 0 ? ElapsedTime / Length : 1.0;
            if (Progress >= 1.0)
            {
                if (!Remains)
                {
                    Remove = true;
                }
                CurrentNumber = EndNumber;
                CurrentColour = EndColour;
                Finished = true;
            }
            else
            {
                // This is a linear blend: a count from 10 to 50 at Progress 0.25 gives 40 * 0.25 +
                // 10 = 20.
                CurrentNumber = (EndNumber - StartNumber) * Progress + StartNumber;
                CurrentColour = Color.Lerp(StartColour, EndColour, (float)Progress);
            }
        }
        public string Text
        {
            // Integer counts are truncated, so 19.9 shows as 19. Decimal counts show two places,
            // so 3.14159 shows as 3.14.
            get { return isDecimal ? Math.Round(CurrentNumber, 2).ToString("0.00") : ((int)CurrentNumber).ToString(); }
        }
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            spriteBatch.DrawString(Font, Text, Location, CurrentColour);
        }
    }
}
