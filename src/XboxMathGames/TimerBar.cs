/*
 * Draws a countdown bar inside a 600-by-20 frame. Update turns the play screen's questionTime over
 * questionLength into a Progress from 0 to 1. It shrinks the 586-pixel bar from the right and
 * moves the 12-pixel end piece to stay at its tip. Marker reads BarEndLocation, so markers made
 * after an Update sit at the bar's end at that moment.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace XboxMathGames
{
    public class TimerBar
    {
        public double Progress;

        public Rectangle BarSource;
        public Rectangle BarEndSource;

        public Rectangle BarFrameSource;

        public Rectangle BarLocation;
        public Rectangle BarEndLocation;

        public Rectangle BarFrameLocation;

        public Vector2 TopLeft;

        public TimerBar()
        {

            BarSource = new Rectangle(0, 0, 586, 18);
            BarEndSource = new Rectangle(0, 0, 12, 18);

            BarFrameSource = new Rectangle(0, 0, 600, 20);

            TopLeft = new Vector2(340, 189);

            // The bar and end piece are inset 1 pixel, and 1 + 586 + 12 = 599 leaves a 1-pixel
            // border inside the 600-pixel frame on each side.
            BarLocation = new Rectangle((int)TopLeft.X + 1, (int)TopLeft.Y + 1, 586, 18);
            BarEndLocation = new Rectangle((int)TopLeft.X + 1 + BarLocation.Width, (int)TopLeft.Y + 1, 12, 18);

            BarFrameLocation = new Rectangle((int)TopLeft.X, (int)TopLeft.Y, 600, 20);   
        }

        public void Update(PlayScreen playScreen)
        {
            // Clamping keeps Progress between 0 and 1 even if questionTime passes questionLength,
            // so the width never goes negative.
            Progress = MathHelper.Clamp((float)(playScreen.questionTime / playScreen.questionLength), 0, 1);

            // Source and destination widths change together, so the texture is cropped rather than
            // squashed; at Progress 0.25 the width is (int)439.5 = 439 and the end piece moves to
            // x = 340 + 1 + 439 = 780.
            BarSource.Width = (int)(586 * (1 - Progress));
            BarLocation.Width = (int)(586 * (1 - Progress));
            BarEndLocation.X = (int)(TopLeft.X + 1 + BarLocation.Width);
        }
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            // The bar is drawn last, so it lies over the frame and end piece where they meet.
            spriteBatch.Draw(mathGame.TimerFrame, BarFrameLocation, BarFrameSource, Color.White);
            spriteBatch.Draw(mathGame.TimerEndPiece, BarEndLocation, BarEndSource, Color.White);
            spriteBatch.Draw(mathGame.TimerBarTexture, BarLocation, BarSource, Color.White);
        }
    }
}
