/*
 * Keeps a list of physics objects and merges any two whose rectangles overlap into one object
 * carrying their combined momentum, then plays a collision sound pitched by how much momentum
 * cancelled. Update checks every pair first and then advances each object, and Draw renders them.
 * The loops use a separate count field, so it must track the list's size.
 */
using System;
using System.Collections.Generic;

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
    public class CollisionManagement
    {
        private List<PhysicsObject> PhysicsObjects;

        /// <summary>
        /// CreateNewPhysicsObject raises this count, and Collide lowers it by one because two
        /// objects are removed and one is added.
        /// </summary>
        private int PhysicsObjectCount;

        public Rectangle Top;
        public Rectangle Right;
        public Rectangle Bottom;
        public Rectangle Left;

        public CollisionManagement()
        {
            PhysicsObjects = new List<PhysicsObject>();

            // Each rectangle lies along one edge of a 1280 by 720 area and extends partly off it;
            // Top, for example, spans y from -50 to 10.
            Top = new Rectangle(0, -50, 1280, 60);
            Right = new Rectangle(1250, 0, 60, 720);
            Bottom = new Rectangle(0, 710, 1280, 60);
            Left = new Rectangle(-30, 0, 60, 720);
        }

        public void CreateNewPhysicsObject(double mass, double speed, float direction, Vector2 position, SpriteFont font)
        {
            PhysicsObjects.Add(new PhysicsObject(mass, speed, direction, position, font));
            PhysicsObjectCount++;
        }

        public void Update(MathGame mathGame)
        {
            for (int a = 0; a < PhysicsObjectCount; a++)
            {
                for (int b = a + 1; b < PhysicsObjectCount; b++)
                {
                    if (PhysicsObjects[a].Location.Intersects(PhysicsObjects[b].Location))
                    {
                        Collide(PhysicsObjects[a], PhysicsObjects[b], mathGame);
                    }
                }
            }

            for (int a = 0; a < PhysicsObjectCount; a++)
            {
                PhysicsObjects[a].Update(mathGame);
            }
        }
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            for (int a = 0; a < PhysicsObjectCount; a++)
            {
                PhysicsObjects[a].Draw(spriteBatch, mathGame);
            }
        }
        public void Collide(PhysicsObject a, PhysicsObject b, MathGame mathGame)
        {
            
            double a_momentum = a.Mass * a.Speed;
            double b_momentum = b.Mass * b.Speed;

            // Adds the two momentum vectors by components, so Px and Py are the total momentum of
            // the pair.
            double Px = a_momentum * Math.Cos(a.Direction) + b_momentum * Math.Cos(b.Direction);
            double Py = a_momentum * Math.Sin(a.Direction) + b_momentum * Math.Sin(b.Direction);
            double new_momentum = Math.Sqrt(Px * Px + Py * Py);

            float mod = 0;

            // Acos only returns angles from 0 to pi, so the sign of Py chooses the lower
            // half-turn. With Px 0 and Py -5 the result is -pi/2, which the wrap below turns into
            // 3pi/2.
            if (Py < 0)
            {
                mod = -1f;
            }
            else
            {
                mod = 1f;
            }

            float new_direction = mod * (float)Math.Acos(Px / new_momentum);

            double new_mass = a.Mass + b.Mass;
            // Both masses stick together, so speed is total momentum over total mass: masses 1 and
            // 3 with momentum 8 give speed 2.
            double new_speed = new_momentum / new_mass;

            Vector2 new_position;
            // The merged object sits where the heavier one was, and on equal masses it takes b's
            // position.
            if (a.Mass > b.Mass) new_position = a.Position;
            else new_position = b.Position;

            SpriteFont new_font = a.Font;

            PhysicsObjects.Remove(a);
            PhysicsObjects.Remove(b);

            new_direction %= 2 * MathHelper.Pi;
            if (new_direction < 0) new_direction += 2 * MathHelper.Pi;

            PhysicsObjects.Add(new PhysicsObject(new_mass, new_speed, new_direction, new_position, new_font));
            PhysicsObjectCount--;

            // When both momenta point the same way, the ratio is 1 and the pitch is 0. Opposing
            // momenta shrink the total, which raises the ratio and lowers the pitch.
            float new_pitch = 100 - (float)(((a_momentum + b_momentum) / new_momentum) * 100);

            mathGame.collisionsound = mathGame.soundBank.GetCue("Collision");
            mathGame.collisionsound.SetVariable("Pitch", new_pitch);

            mathGame.collisionsound.Play();
         
        }       
    }
}
