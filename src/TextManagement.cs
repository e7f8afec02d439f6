/*
 * Keeps active text effects, blends and counts, in two lists, each paired with a counter that
 * tracks the list's length. Effects enter through the Create methods. Update drops any effect
 * whose Remove flag is set and updates the rest. Draw renders all blends and then all counts, so
 * counts appear over blends.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxMathGames
{
    public class TextManagement
    {
        public List<Blend> Blends;
        /// <summary>
        /// BlendCount bounds the loops in Update and Draw, so blends must be added only through
        /// CreateNewBlend to keep it equal to Blends.Count.
        /// </summary>
        public int BlendCount;
        
        public List<Count> Counts;
        public int CountCount;

        public TextManagement()
        {
            Blends = new List<Blend>();
            Counts = new List<Count>();
        }

        #region Create New Effects
        public void CreateNewBlend(string text, SpriteFont font, Vector2 location, Vector2 destination,
            Color startColour, Color endColour, double length, Boolean remains)
        {
            Blends.Add(new Blend(text, font, location, destination, startColour, endColour, length, remains));
            BlendCount++;
        }

        public void CreateNewCount(int startNumber, int endNumber, SpriteFont font, Vector2 location,
            Color startColour, Color endColour, double length, bool remains)
        {
            Counts.Add(new Count(startNumber, endNumber, font, location, startColour, endColour, length, remains));
            CountCount++;
        }

        /// <summary>
        /// Same as the int overload, but takes fractional start and end values.
        /// </summary>
        public void CreateNewCount(double startNumber, double endNumber, SpriteFont font, Vector2 location,
            Color startColour, Color endColour, double length, bool remains)
        {
            Counts.Add(new Count(startNumber, endNumber, font, location, startColour, endColour, length, remains));
            CountCount++;
        }
        #endregion

        public void Update(MathGame mathGame, GameTime gameTime)
        {
            for (int i = 0; i < BlendCount; i++)
            {
                // The flag is checked before updating, so an effect that sets Remove during its
                // update is dropped on the next frame. After RemoveAt the later items shift down
                // one place, and i-- revisits the same index so none is skipped.
                if (Blends[i].Remove)
                {
                    Blends.RemoveAt(i);
                    BlendCount--;
                    i--;
                }
                else
                {
                    Blends[i].Update(mathGame, gameTime);
                }
            }

            for (int i = 0; i < CountCount; i++)
            {
                if (Counts[i].Remove)
                {
                    Counts.RemoveAt(i);
                    CountCount--;
                    i--;
                }
                else
                {
                    Counts[i].Update(mathGame, gameTime);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            for (int i = 0; i < BlendCount; i++)
            {
                Blends[i].Draw(spriteBatch, mathGame);
            }

            for (int i = 0; i < CountCount; i++)
            {
                Counts[i].Draw(spriteBatch, mathGame);
            }
        }
    }
}
