/*
 * Animates one piece of text so that it slides in a straight line from a start point to a
 * destination while its colour blends from a start colour to an end colour over Length
 * milliseconds. Update advances the timer and recomputes position and colour, and Draw renders the
 * text with whatever Update last set, so Update must run before Draw each frame. When time runs
 * out, Finished is set, and Remove is also raised unless Remains is true, so the owner knows to
 * discard it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace XboxMathGames
{
    public class Blend
    {
        private String Text;
        private SpriteFont Font;
        private Vector2 StartLocation, Destination, CurrentLocation;
        private Color StartColour, EndColour, CurrentColour;
        public double Length, ElapsedTime, Progress;
        public bool Remains, Remove, Finished;
        public Blend(String text, SpriteFont font, Vector2 startLocation, Vector2 destination, Color startColour, Color endColour, double length, bool remains)
        {
            Text = text; Font = font; StartLocation = startLocation; Destination = destination;
            StartColour = startColour; EndColour = endColour; Length = length; Remains = remains;
            Remove = false; Finished = false;
            CurrentLocation = StartLocation; CurrentColour = StartColour; ElapsedTime = 0; Progress = 0;
        }
        public void Update(MathGame mathGame, GameTime gameTime)
        {
            CurrentColour = Color.Lerp(StartColour, EndColour, (float)Progress);
            ElapsedTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            // Progress is the fraction of the run that has passed: with Length 500 and ElapsedTime
            // 250 it is 0.5.
            Progress = ElapsedTime / Length;
            if (Progress >= 1.0)
            {
                if (!Remains)
                {
                    Remove = true;
                }
                // The end position and colour are forced only on the first frame past the end, so
                // rounding never leaves the text short of its target.
                if (!Finished)
                {
                    CurrentColour = EndColour;
                    CurrentLocation = Destination;
                }
                Finished = true;
            }
            else
            {
                // Each axis is interpolated linearly: from (0,0) to (100,50) at Progress 0.5 the
                // text sits at (50,25).
                CurrentLocation = new Vector2((float)((Destination.X - StartLocation.X) * Progress + StartLocation.X), (float)((Destination.Y - StartLocation.Y) * Progress + StartLocation.Y));
                CurrentColour = Color.Lerp(StartColour, EndColour, (float)Progress);
            }
        }
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            spriteBatch.DrawString(Font, Text, CurrentLocation, CurrentColour);
        }
    }

}
