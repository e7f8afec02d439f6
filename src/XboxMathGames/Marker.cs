/*
 * Fixes a 2-pixel tick at the spot where the timer bar's end piece sits when the marker is
 * created. Draw renders it from the TimerMarkers sheet, using the column picked by ID.
 */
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
    public class Marker
    {
        public int ID;

        public Rectangle Source;
        public Rectangle Location;

        public Marker(int id, PlayScreen playScreen)
        {
            ID = id;
            // ID 3 reads the column at x 6 to 8.
            Source = new Rectangle(2 * ID, 0, 2, 18);

            // The position is copied once here, so the tick stays put as the bar later shrinks.
            Location = new Rectangle(playScreen.timerBar.BarEndLocation.X, playScreen.timerBar.BarEndLocation.Y, 2, 18);
        }
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            spriteBatch.Draw(mathGame.TimerMarkers, Location, Source, Color.White);
        }
    }
}
