/*
 * Draws each player's chain count as up to ten bar segments tracing a rectangular loop in that
 * player's quarter of the screen. The constructor builds the source strips in the chain marker
 * texture and every on-screen segment position once. Draw then reads each active player's Chain
 * from the play screen every frame. Player index i picks both the marker row colour and the screen
 * quarter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxMathGames
{
    public class ChainDisplay
    {
        /// <summary>
        /// One 75x10 horizontal strip per player, stacked down the texture at y 0, 10, 20 and 30.
        /// </summary>
        public Rectangle[] horizontalSource = new Rectangle[4];
        /// <summary>
        /// One 10x75 vertical strip per player, placed side by side from y 40 at x 0, 10, 20 and
        /// 30.
        /// </summary>
        public Rectangle[] verticalSource = new Rectangle[4];
        /// <summary>
        /// Indexed [player, segment]. Segment 0 is never set or drawn, so segments 1 to 10 match
        /// chain counts directly.
        /// </summary>
        public Rectangle[,] chainLocation = new Rectangle[4, 11];
        /// <summary>
        /// Pixel shifts that move the player 0 layout into the right and lower quarters.
        /// </summary>
        public int rightOffset = 926;
        public int lowerOffset = 469;

        public ChainDisplay()
        {
            #region source rectangles
            horizontalSource[0] = new Rectangle(0, 0, 75, 10);
            horizontalSource[1] = new Rectangle(0, 10, 75, 10);
            horizontalSource[2] = new Rectangle(0, 20, 75, 10);
            horizontalSource[3] = new Rectangle(0, 30, 75, 10);

            verticalSource[0] = new Rectangle(0, 40, 10, 75);
            verticalSource[1] = new Rectangle(10, 40, 10, 75);
            verticalSource[2] = new Rectangle(20, 40, 10, 75);
            verticalSource[3] = new Rectangle(30, 40, 10, 75);
            #endregion
            for (int i = 0; i < 4; i++)
            {
                int offsetX = 0, offsetY = 0;
                // Player 0 keeps zero offsets because case 0 is absent. Players 1, 2 and 3 take
                // the right, lower and lower-right quarters.
                switch (i)
                {
                    case 1: //I
                        offsetX = rightOffset;
                        offsetY = 0;
                        break;
                    case 2: //II
                        offsetX = 0;
                        offsetY = lowerOffset;
                        break;
                    case 3: //III
                        offsetX = rightOffset;
                        offsetY = lowerOffset;
                        break;
                }
                // Segments run clockwise: three across the top, two down the right side, three
                // leftward along the bottom, then two up the left side. For player 3, segment 1
                // lands at (55+926, 43+469) = (981, 512).
                chainLocation[i, 1] = new Rectangle(55 + offsetX, 43 + offsetY, 75, 10);
                chainLocation[i, 2] = new Rectangle(133 + offsetX, 43 + offsetY, 75, 10);
                chainLocation[i, 3] = new Rectangle(211 + offsetX, 43 + offsetY, 75, 10);
                chainLocation[i, 4] = new Rectangle(289 + offsetX, 43 + offsetY, 10, 75);
                chainLocation[i, 5] = new Rectangle(289 + offsetX, 120 + offsetY, 10, 75);
                chainLocation[i, 6] = new Rectangle(224 + offsetX, 198 + offsetY, 75, 10);
                chainLocation[i, 7] = new Rectangle(146 + offsetX, 198 + offsetY, 75, 10);
                chainLocation[i, 8] = new Rectangle(68 + offsetX, 198 + offsetY, 75, 10);
                chainLocation[i, 9] = new Rectangle(55 + offsetX, 133 + offsetY, 10, 75);
                chainLocation[i, 10] = new Rectangle(55 + offsetX, 56 + offsetY, 10, 75);
            }
        }

        /// <summary>
        /// The play screen must have at most four players, because every array here has four rows.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, MathGame mathGame, PlayScreen playScreen)
        {
            for (int i = 0; i < playScreen.playersCount; i++)
            {
                // Chains above 10 are clamped to the full loop. A chain of 0 or below matches no
                // case, so nothing is drawn.
                switch ((playScreen.players[i].Chain > 10) ? 10 : playScreen.players[i].Chain)
                {
                    // Each case draws its own segment and falls through with goto to all lower
                    // ones. A chain of 4 draws segments 4, 3, 2 and 1. Horizontal segments use
                    // horizontalSource and vertical ones use verticalSource.
                    case 10:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 10], verticalSource[i], Color.White);
                        goto case 9;
                    case 9:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 9], verticalSource[i], Color.White);
                        goto case 8;
                    case 8:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 8], horizontalSource[i], Color.White);
                        goto case 7;
                    case 7:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 7], horizontalSource[i], Color.White);
                        goto case 6;
                    case 6:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 6], horizontalSource[i], Color.White);
                        goto case 5;
                    case 5:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 5], verticalSource[i], Color.White);
                        goto case 4;

                    case 4:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 4], verticalSource[i], Color.White);
                        goto case 3;
                    case 3:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 3], horizontalSource[i], Color.White);
                        goto case 2;
                    case 2:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 2], horizontalSource[i], Color.White);                     
                        goto case 1;
                    case 1:
                        spriteBatch.Draw(mathGame.ChainMarkers, chainLocation[i, 1], horizontalSource[i], Color.White);
                        break;
                }

            }
        }

    }
}
