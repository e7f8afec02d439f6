/*
 * Drives a booted TestGame through controller input and frame steps to check the front screen's
 * numbers. Holding Y sprays several numbers, and X adds one whose mass is 250 to 400. The total
 * mass stays the same over 200 frames while the heaviest number moves, and the numbers are still
 * there after going to the menu. A second test checks that walls turn numbers back and that two
 * colliding numbers merge, keeping mass and momentum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace XboxMathGames.Tests
{
    public class FrontScreenTests
    {
        static List<PhysicsObject> Numbers(TestGame game)
        {
            // Reads the collision manager's member named PhysicsObjects through TestGame.Field, as
            // the list of numbers now on screen.
            return TestGame.Field<List<PhysicsObject>>(game.CollisionManager, "PhysicsObjects");
        }

        [Fact]
        public void HoldingYSpraysNumbersXDropsAHeavyOneAndTheyMoveKeepingTheirMass()
        {
            using (TestGame game = new TestGame().Boot())
            {
                game.Hold(TestGame.Y);
                game.Frames(30);
                game.Release(TestGame.Y);
                int sprayed = Numbers(game).Count;
                Assert.True(sprayed > 1);

                game.Press(TestGame.X);
                double mass = Numbers(game).Sum(n => n.Mass);
                PhysicsObject heavy = Numbers(game).OrderByDescending(n => n.Mass).First();
                Assert.InRange(heavy.Mass, 250, 400);
                Vector2 where = heavy.Position;
                game.Frames(200);
                // Mass is compared to 6 decimal places: movement may shift positions but must not
                // change the total.
                Assert.Equal(mass, Numbers(game).Sum(n => n.Mass), 6);
                Assert.NotEqual(where, Numbers(game).OrderByDescending(n => n.Mass).First().Position);
                game.ToMenu();
                Assert.NotEmpty(Numbers(game));
            }
        }

        [Fact]
        public void NumbersBounceOffTheWallsAndMergeKeepingMomentum()
        {
            using (TestGame game = new TestGame().Boot())
            {
                // This object starts near the right edge moving at direction 0, so one Update must
                // turn it to point left (negative cosine). The next starts near the top moving at
                // −π/2 and must turn to a positive sine.
                PhysicsObject right = new PhysicsObject(2, 50, 0, new Vector2(1245, 300), game.Pericles);
                right.Update(game);
                Assert.True(Math.Cos(right.Direction) < 0);
                PhysicsObject up = new PhysicsObject(2, 50, -MathHelper.PiOver2, new Vector2(300, 5), game.Pericles);
                up.Update(game);
                Assert.True(Math.Sin(up.Direction) > 0);

                // Masses 3 and 1 meet head-on at speed 10. Their momentum is 3·10 − 1·10 = 20
                // toward direction 0, so the merged mass 4 must move at 20 / 4 = 5 with direction
                // 0, as asserted below.
                game.CollisionManager.CreateNewPhysicsObject(3, 10, 0, new Vector2(500, 300), game.Pericles);
                game.CollisionManager.CreateNewPhysicsObject(1, 10, MathHelper.Pi, new Vector2(505, 300), game.Pericles);
                game.Frames(1);
                PhysicsObject merged = Numbers(game).Single();
                Assert.Equal(4, merged.Mass);
                Assert.Equal(5, merged.Speed, 6);
                Assert.Equal(0, merged.Direction, 3);
            }
        }
    }
}
