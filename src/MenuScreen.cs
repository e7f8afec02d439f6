/*
 * Runs the menu screens, each a column of buttons picked by Mode, and keeps one shared selection
 * index, Choice. On its first Update it loads saved high scores, statistics and awardments into
 * the game. Later calls move and wrap the selection on stick or D-pad edges and handle B presses
 * that go back. On the Play screen they also let other controllers join or leave. Draw renders the
 * current screen's buttons, a trial label and, on Play, the list of joined gamertags.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XboxMathGames
{
    public class MenuScreen
    {
        /// <summary>
        /// Cast to int, Mode indexes Buttons, so each MenuMode value used must be below 6.
        /// </summary>
        public MenuMode Mode;
        /// <summary>
        /// Six screens. The sizes set in the constructor give the number of rows that Choice wraps
        /// over.
        /// </summary>
        public Button[][] Buttons; //Represents [Screen][Buttons]
        public int Choice; //The index of the screen's selected button
        /// <summary>
        /// Cleared at the start of Startup, so loading is attempted once per MenuScreen even if it
        /// fails.
        /// </summary>
        public bool needsStartup = true; //Load high scores

        public MenuScreen(MathGame mathGame)
        {
            Mode = MenuMode.Main;
            Buttons = new Button[6][];

            Buttons[0] = new Button[4];
            //Fill Main Menu
            for (int i = 0; i < 4; i++)
                Buttons[0][i] = new Button(0, i, mathGame);

            Buttons[1] = new Button[2];
            //Fill Select Difficulty
            for (int i = 0; i < 2; i++)
                Buttons[1][i] = new Button(1, i, mathGame);

            Buttons[2] = new Button[3];
            //Fill Score Board Choices
            for (int i = 0; i < 3; i++)
                Buttons[2][i] = new Button(2, i, mathGame);

            Buttons[3] = new Button[3];
            for (int i = 0; i < 3; i++)
                Buttons[3][i] = new Button(3, i, mathGame);

            Buttons[4] = new Button[3];
            for (int i = 0; i < 3; i++)
                Buttons[4][i] = new Button(4, i, mathGame);

            // The last screen has four slots: three regular buttons from the loop plus a special
            // music button in slot 3.
            Buttons[5] = new Button[4];
            for (int i = 0; i < 3; i++)
                Buttons[5][i] = new Button(5, i, mathGame);
            //Fill Music Choice
            Buttons[5][3] = new Button(SpecialButtons.Music, 5, 3, mathGame);
        }

        /// <summary>
        /// Selection moves only on the frame the stick crosses 0.1 or a D-pad direction goes from
        /// released to pressed, so holding a direction moves it once.
        /// </summary>
        public void Update(MathGame mathGame)
        {
            //Run StartUp
            if (needsStartup)
                Startup(mathGame);
            //Change Selection
            if (mathGame.CurrentPad.ThumbSticks.Left.Y < -0.1f && mathGame.OldPad.ThumbSticks.Left.Y >= -0.1f || (mathGame.CurrentPad.DPad.Down == ButtonState.Pressed && mathGame.OldPad.DPad.Down == ButtonState.Released))
            {
                Choice++;
                mathGame.soundBank.PlayCue("MenuScrolling");
            }
            else if (mathGame.CurrentPad.ThumbSticks.Left.Y > 0.1f && mathGame.OldPad.ThumbSticks.Left.Y <= 0.1f || (mathGame.CurrentPad.DPad.Up == ButtonState.Pressed && mathGame.OldPad.DPad.Up == ButtonState.Released))
            {
                Choice--;
                // Each branch changes Choice by one, so the wrap check below only needs to catch
                // Length and -1. For a 4-button screen, Down from 3 gives 4, which wraps to 0.
                mathGame.soundBank.PlayCue("MenuScrolling");
            }
            //Make Sure choice is valid
            if (Choice == Buttons[(int)Mode].Length)
                Choice = 0;
            else if (Choice == -1)
                Choice = Buttons[(int)Mode].Length - 1;
            //Change Mode via B press
            switch (Mode)
            {
                // Back acts when B is released after being pressed. Play, Progress and Help return
                // to Main, while Local and Network return to Play. Main has no case, so B does
                // nothing there.
                case MenuMode.Play:
                    if (mathGame.CurrentPad.Buttons.B == ButtonState.Released && mathGame.OldPad.Buttons.B == ButtonState.Pressed)
                        Mode = MenuMode.Main;
                    break;
                case MenuMode.Local:
                    if (mathGame.CurrentPad.Buttons.B == ButtonState.Released && mathGame.OldPad.Buttons.B == ButtonState.Pressed)
                        Mode = MenuMode.Play;
                    break;
                case MenuMode.Network:
                    if (mathGame.CurrentPad.Buttons.B == ButtonState.Released && mathGame.OldPad.Buttons.B == ButtonState.Pressed)
                    {
                        Mode = MenuMode.Play; //As if they pressed back to deselect all players
                    }
                    break;
                case MenuMode.Progress:
                    if (mathGame.CurrentPad.Buttons.B == ButtonState.Released && mathGame.OldPad.Buttons.B == ButtonState.Pressed)
                        Mode = MenuMode.Main;
                    break;
                case MenuMode.Help:
                    if (mathGame.CurrentPad.Buttons.B == ButtonState.Released && mathGame.OldPad.Buttons.B == ButtonState.Pressed)
                        Mode = MenuMode.Main;
                    break;
            }
            //Update Buttons
            foreach (Button x in Buttons[(int)Mode])
                x.Update(Choice, mathGame);

            //If on Play Menu, update join status
            if (Mode == MenuMode.Play)
            {
                // Every controller except the one driving the menu can join or leave. The menu
                // controller's player is forced to playing on every pass.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if(i != mathGame.menuPlayerControl)
                    {
                        GamePadState state = GamePad.GetState(i);
                        // This tests the held state rather than a press edge, so the flag is set
                        // again on every frame while A is down.
                        if (state.Buttons.A == ButtonState.Pressed)
                        {
                            // An id of 4 from IdFromController is treated as no player. That case,
                            // or a gamer who is not signed in, opens the sign-in guide instead,
                            // unless it is already showing.
                            if(mathGame.playScreen.IdFromController(i) != 4 && Gamer.SignedInGamers.Contains(mathGame.playScreen.players[mathGame.playScreen.IdFromController(i)].Gamer))
                                mathGame.playScreen.players[mathGame.playScreen.IdFromController(i)].isPlaying = true;
                            else if (!Guide.IsVisible)
                                Guide.ShowSignIn(1, false);
                        }
                        // Y mirrors A but clears isPlaying, with the same sign-in fallback.
                        if (GamePad.GetState(i).Buttons.Y == ButtonState.Pressed)
                        {
                            if (mathGame.playScreen.IdFromController(i) != 4 && Gamer.SignedInGamers.Contains(mathGame.playScreen.players[mathGame.playScreen.IdFromController(i)].Gamer))
                                mathGame.playScreen.players[mathGame.playScreen.IdFromController(i)].isPlaying = false;
                            else if (!Guide.IsVisible)
                                Guide.ShowSignIn(1, false);
                        }

                    }
                    else
                        mathGame.playScreen.players[mathGame.playScreen.IdFromController(i)].isPlaying = true;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            spriteBatch.Draw(mathGame.MenuBackground, new Vector2(0), Color.White);
            foreach (Button x in Buttons[(int)Mode])
                x.Draw(spriteBatch, mathGame);
            // Drawn after the buttons so the label sits on top of them.
            if (Guide.IsTrialMode)
                spriteBatch.DrawString(mathGame.Pericles, "[TRIAL MODE]", new Vector2(525, 110), Color.DarkRed);

            //Player List overlay
            if ((Mode == MenuMode.Play))
            {

                // On Play the lobby image covers the buttons and shows only the joined players.
                spriteBatch.Draw(mathGame.GameLobby, new Vector2(0, 0), Color.White);
                int nextDrawY = 0;
                for (int i = 0; i < mathGame.playScreen.playersCount; i++)
                {
                    if (mathGame.playScreen.players[i] != null && mathGame.playScreen.players[i].isPlaying)
                    {
                        // Names start at y 382 and each joined player moves the next line down by
                        // the font's LineSpacing plus 22. Absent or non-playing players leave no
                        // gap.
                        if (nextDrawY < 382)
                            nextDrawY = 382;
                        spriteBatch.DrawString(mathGame.Pericles, mathGame.playScreen.players[i].Gamer.Gamertag, new Vector2(400, nextDrawY), Color.Black);
                        nextDrawY += mathGame.Pericles.LineSpacing + 22;
                    }
                }

            }
        }

        /// <summary>
        /// All three loads follow one pattern. If the file exists, a BinaryReader is built over the
        /// stream that SaveDevice.Load passes in and handed to that type's reading constructor. If
        /// the file is missing, a fresh default is made. Any exception during the check or read
        /// also falls back to the default, so these game fields are always set once Startup
        /// returns.
        /// </summary>
        public void Startup(MathGame mathGame)
        {
            needsStartup = false;
            #region High Scores
            try
            {
                if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_highscores))
                {
                    Global.SaveDevice.Load(Global.containerName, Global.fileName_highscores, stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            mathGame.mScores = new TopScoreListContainer(reader);
                            reader.Close();
                        }
                    });
                }
                else 
                    mathGame.mScores = new TopScoreListContainer(14, 1000);
            }
            catch (Exception e)
            {
                // The default has 14 lists, matching indexes 0 to 13 that the high score screen
                // steps through.
                mathGame.mScores = new TopScoreListContainer(14, 1000);
            }
            #endregion

            #region Statistics Container
            try
            {
                if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_statistics))
                {
                    Global.SaveDevice.Load(Global.containerName, Global.fileName_statistics, stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            // The statistics and awardments readers also take mathGame, unlike the
                            // score list.
                            mathGame.statsCollection = new StatsCollection(reader, mathGame);
                            reader.Close();
                        }
                    }); 
                }
                else
                    mathGame.statsCollection = new StatsCollection(mathGame);
            }
            catch (Exception e)
            {
                mathGame.statsCollection = new StatsCollection(mathGame);
            }
            #endregion

            #region Awardments Collection
            try
            {
                if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_awardments))
                {
                    Global.SaveDevice.Load(Global.containerName, Global.fileName_awardments, stream =>
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            mathGame.awardmentsCollection = new AwardmentCollection(reader, mathGame);
                            reader.Close();
                        }
                    }); 
                }
                else
                    mathGame.awardmentsCollection = new AwardmentCollection(mathGame);
            }
            catch (Exception e)
            {
                // Same fallback as when no saved file exists.
                mathGame.awardmentsCollection = new AwardmentCollection(mathGame);
            }
            #endregion
        }
    }
}
