/*
 * A number drawn on screen that moves Speed/10 pixels along Direction on each Update and bounces
 * off the four walls of the game's CollisionManager. Its size is measured from the text once, at
 * construction, so Location keeps that box even if Mass changes later.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxMathGames
{
    //A number on the front screen that moves, bounces off the walls and merges with the numbers it meets
    public class PhysicsObject
    {
        public double Mass;
        public double Speed;
        public float Direction;
        public Vector2 Position;
        public SpriteFont Font;
        private Vector2 size;

        public PhysicsObject(double mass, double speed, float direction, Vector2 position, SpriteFont font)
        {
            Mass = mass; Speed = speed; Direction = direction; Position = position; Font = font;
            size = Font.MeasureString(Text);
        }

        public string Text
        {
            // Mass is truncated, so 7.9 shows as 7.
            get { return ((int)Mass).ToString(); }
        }

        public Rectangle Location
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)size.X, (int)size.Y); }
        }

        public void Update(MathGame mathGame)
        {
            Vector2 velocity = new Vector2((float)Math.Cos(Direction), (float)Math.Sin(Direction)) * (float)(Speed / 10);
            Rectangle location = Location;
            CollisionManagement walls = mathGame.CollisionManager;
            //Bounce off a wall it touches while moving towards it
            if ((location.Intersects(walls.Left) && velocity.X < 0) || (location.Intersects(walls.Right) && velocity.X > 0))
            {
                // Requiring movement toward the wall stops an object that still overlaps a wall
                // after bouncing from flipping back every frame and sticking there.
                velocity.X = -velocity.X;
            }
            if ((location.Intersects(walls.Top) && velocity.Y < 0) || (location.Intersects(walls.Bottom) && velocity.Y > 0))
            {
                velocity.Y = -velocity.Y;
            }
            Direction = (float)Math.Atan2(velocity.Y, velocity.X);
            // Atan2 returns values from -π to π. Adding 2π keeps Direction between 0 and 2π, so
            // -π/2 becomes 3π/2.
            if (Direction < 0) Direction += 2 * MathHelper.Pi;
            Position += velocity;
        }

        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            spriteBatch.DrawString(Font, Text, Position, Color.DarkSlateGray);
        }
    }
}
