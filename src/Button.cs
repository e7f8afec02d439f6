/*
 * Builds and runs one menu button. The constructors pick three stacked 360×80 regions of the
 * button sprite sheet and a screen slot from Position. Ordinary buttons also get a label chosen by
 * Mode and Position and centred in the slot. Each frame the caller passes Update the index of the
 * highlighted button; Update sets the visual State and, on the frame the A button is released,
 * runs that button's action by changing the menu page, the game state or the music. Draw then
 * renders Source[State] with the label. Update compares CurrentPad with OldPad, so these must hold
 * this frame's and the previous frame's gamepad states.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace XboxMathGames
{
    /// <summary>
    /// A button owns no textures or fonts; it draws from mathGame.Buttons and mathGame.Pericles,
    /// which are passed into each call.
    /// </summary>
    public class Button
    {
        #region Data Members
        // Button sub-images
        public Rectangle[] Source;

        // Button placement
        public Rectangle Location;

        // Button state
        public int State;
        /// <summary>
        /// Update reads this only to pick sprite rows for a Music button. The Mode 5, Position 3
        /// action flips it while pausing or resuming mathGame.music.
        /// </summary>
        public bool Active;
        /// <summary>
        /// Slot index counted from the top of the column. It sets the Y of Location (170 + 130 ×
        /// Position), selects the label and the action, and is compared with the choice passed to
        /// Update to decide highlighting.
        /// </summary>
        public int Position;

        // Button info
        public int Mode;
        /// <summary>
        /// The ordinary constructor sets this from Mode and Position, and a pair with no case
        /// leaves it unassigned. The special constructor sets it empty.
        /// </summary>
        public string Text;
        /// <summary>
        /// Computed once at the end of the ordinary constructor. The special constructor never sets
        /// it, so there it stays at the zero vector.
        /// </summary>
        public Vector2 TextLocation;

        /// <summary>
        /// Other for ordinary buttons. When it is Music, Update rebuilds Source every frame from
        /// Active.
        /// </summary>
        public SpecialButtons ButtonType;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor used for special buttons
        /// </summary>
        public Button(SpecialButtons buttonType, int mode, int position, MathGame mathGame)
        {
            this.Mode = mode;
            this.ButtonType = buttonType;

            State = 0;
            this.Position = position;
            this.Active = true; // So that it starts with the music on
            int sourceY;

            // Active was set to true on the line before, so the rows start at Y 240 here, giving
            // sub-images at 240, 320 and 400.
            if (this.Active)
            {
                sourceY = 240;
            }
            else
            {
                sourceY = 480;
            }

            // One frame per State, stacked vertically: State 0 uses the top row, 1 the middle row
            // and 2 the bottom row.
            Source = new Rectangle[3];
            for (int i = 0; i < 3; i++)
            {
                Source[i] = new Rectangle(0, sourceY + i * 80, 360, 80);
            }

            // X is fixed at 460 and rows are 130 pixels apart, so Position 0 sits at Y 170 and
            // Position 3 at Y 560. The size equals the 80-pixel-high, 360-pixel-wide frame, so the
            // sheet region is drawn at its own size.
            Location = new Rectangle(460, 170 + 130*Position, Source[0].Width, Source[0].Height);

            // This kind of button draws an empty label, and TextLocation keeps its default value.
            Text = "";
        }

        /// <summary>
        /// Constructor used for most buttons
        /// </summary>
        public Button(int mode, int position, MathGame mathGame)
        {
            this.Mode = mode;
            this.ButtonType = SpecialButtons.Other;

            State = 0;
            Position = position;

            Source = new Rectangle[3];
            for (int i = 0; i < 3; i++)
            {
                // Rows start at Y 0, so ordinary buttons use sheet rows 0–80, 80–160 and 160–240,
                // above the rows used for the music toggle.
                Source[i] = new Rectangle(0, i * 80, 360, 80);
            }

            Location = new Rectangle(460, 170 + 130 * Position, Source[0].Width, Source[0].Height);

            // The outer switch picks the menu page and the inner switch picks the slot. A mode or
            // position outside these cases leaves Text unset before it is measured below.
            switch (mode)
            {
                // Main menu page buttons
                #region Case 0
                case (0):
                    switch (Position)
                    {
                        case (0):
                            Text = "Play";
                            break;
                        case (1):
                            Text = "Progress";
                            break;
                        case (2):
                            Text = "Help";
                            break;
                        case (3):
                            Text = "Exit";
                            break;
                    }
                    break;
                #endregion

                // Play buttons page (Local or network)
                #region Case 1
                case (1):
                    switch (Position)
                    {
                        case (0):
                            Text = "Local";
                            break;
                        case (1):
                            Text = "Network";
                            break;
                    }
                    break;
                #endregion

                // Local play page
                #region Case 2
                case (2):
                    switch (Position)
                    {
                        case (0):
                            Text = "Easy";
                            break;
                        case (1):
                            // The label is fixed here from Guide.IsTrialMode at construction time.
                            // Update checks trial mode again on each press, so a trial player sees
                            // the [FULL] tag and pressing the button starts nothing.
                            if (!Guide.IsTrialMode)
                            {
                                Text = "Medium";
                            }
                            else
                            {
                                Text = "Medium [FULL]";
                            }
                            break;
                        case (2):
                            if (!Guide.IsTrialMode)
                            {
                                Text = "Einstein";
                            }
                            else
                            {
                                Text = "Einstein [FULL]";
                            }
                            break;
                    }
                    break;
                #endregion

                // Network play page
                #region Case 3
                case (3):
                    switch (Position)
                    {
                        case (0):
                            Text = "Easy";
                            break;
                        case (1):
                            // Same labels and trial rule as the local page; Update starts the same
                            // playthroughs from both pages.
                            if (!Guide.IsTrialMode)
                            {
                                Text = "Medium";
                            }
                            else
                            {
                                Text = "Medium [FULL]";
                            }
                            break;
                        case (2):
                            if (!Guide.IsTrialMode)
                            {
                                Text = "Einstein";
                            }
                            else
                            {
                                Text = "Einstein [FULL]";
                            }
                            break;
                    }
                    break;
                #endregion

                // Progress page
                #region Case 4
                case (4):
                    switch (Position)
                    {
                        case (0):
                            Text = "High Scores";
                            break;
                        case (1):
                            Text = "Awardments";
                            break;
                        case (2):
                            Text = "Statistics";
                            break;
                    }
                    break;
                #endregion

                // Help page
                #region Case 5
                case (5):
                    switch (Position)
                    {
                        case (0):
                            Text = "How To Play";
                            break;
                        case (1):
                            Text = "Awardments List";
                            break;
                        case (2):
                            Text = "All Other Info";
                            break;
                    }
                    break;
                #endregion
            }

            // Centres the label horizontally in the 360-pixel frame. For a label 100 pixels wide,
            // X = 460 + 180 − 50 = 590, and Y sits 15 pixels below the top edge. mathGame.Pericles
            // must be loaded before any ordinary button is built.
            this.TextLocation = new Vector2(this.Location.X + this.Source[0].Width / 2 - mathGame.Pericles.MeasureString(this.Text).X / 2, this.Location.Y + 15);
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// choice is the index of the highlighted button on the current page. mathGame supplies
        /// both gamepad snapshots, the sound bank, the music and the screens that actions change.
        /// </summary>
        public void Update(int choice, MathGame mathGame)
        {
            // Check if this is the active button
            if (choice == Position)
            {
                // State 1 selects the highlighted frame. It may be raised to 2 further down while
                // A is held.
                State = 1;
            }
            else
            {
                State = 0;
            }

            // A Music button rebuilds its frames on every call so the sprite follows Active:
            // Active uses rows from Y 480, inactive uses rows from Y 240. This runs before the
            // toggle action below, so a toggle shows on the next call.
            if (this.ButtonType == SpecialButtons.Music)
            {
                int sourceY;

                if (Active)
                {
                    sourceY = 480;
                }
                else
                {
                    sourceY = 240;
                }

                Source = new Rectangle[3];
                for (int i = 0; i < 3; i++)
                {
                    Source[i] = new Rectangle(0, sourceY + i * 80, 360, 80);
                }
            }

            #region Key Click
            // Play a key click if not already pushed down
            if (mathGame.CurrentPad.Buttons.A == ButtonState.Released
                && mathGame.OldPad.Buttons.A == ButtonState.Pressed)
            {
                // This test does not depend on choice, so it runs for each button whose Update is
                // called that frame. It fires on the release edge: A pressed last frame and
                // released now.
                mathGame.soundBank.PlayCue("MenuPressButton");
            }
            #endregion

            // If this is the active button
            if (Position == choice)
            {
                // Check if being pushed down for effect
                if (mathGame.CurrentPad.Buttons.A == ButtonState.Pressed)
                {
                    // While A is held, the highlighted button shows its pressed frame. The action
                    // itself waits for the release edge.
                    State = 2;
                }

                // Every action below fires only on the frame A goes from pressed in OldPad to
                // released in CurrentPad. Holding A therefore triggers an action once, when it is
                // let go.
                switch (Mode)
                {
                    #region Mode 0 (Main Menu)
                    case (0):
                        switch (Position)
                        {
                            #region Play
                            case (0):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    // Only the menu page changes here; gameState is left as it is.
                                    mathGame.menuScreen.Mode = MenuMode.Play;
                                }
                                break;
                            #endregion

                            #region Progress
                            case (1):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    mathGame.menuScreen.Mode = MenuMode.Progress;
                                }
                                break;
                            #endregion

                            #region Help
                            case (2):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    mathGame.menuScreen.Mode = MenuMode.Help;
                                }
                                break;
                            #endregion

                            #region Exit
                            case (3):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    // A trial player is sent to the purchase screen instead of
                                    // quitting.
                                    if (Guide.IsTrialMode)
                                    {
                                        mathGame.gameState = GameState.BuyNowScreen;
                                    }
                                    else
                                    {
                                        // The sound bank is disposed before the game is told to
                                        // exit.
                                        mathGame.soundBank.Dispose();
                                        mathGame.Exit();
                                    }
                                }
                                break;
                            #endregion
                        }
                        break;
                    #endregion

                    #region Mode 1 (Play Menu)
                    case (1):
                        switch (Position)
                        {
                            #region Local
                            case (0):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    mathGame.menuScreen.Mode = MenuMode.Local;
                                }
                                break;
                            #endregion

                            #region Network
                            case (1):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    // Network play leaves the menu pages and switches the whole
                                    // game to the networking state.
                                    mathGame.gameState = GameState.Networking;
                                }
                                break;
                            #endregion
                        }
                        break;
                    #endregion

                    #region Mode 2 (Local Play)
                    case (2):
                        switch (Position)
                        {
                            #region Easy
                            case (0):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    // gameState is switched first, then StartPlaythrough is
                                    // called. Its second argument is the level: 1 for Easy, 2 for
                                    // Medium, 3 for Einstein.
                                    mathGame.gameState = GameState.Play;
                                    mathGame.playScreen.StartPlaythrough(mathGame, 1);
                                }
                                break;
                            #endregion

                            #region Medium
                            case (1):
                                // The trial check is part of the condition. In trial mode,
                                // releasing A on Medium gives only the key click and the pressed
                                // frame.
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed &&
                                    !Guide.IsTrialMode)
                                {
                                    mathGame.gameState = GameState.Play;
                                    mathGame.playScreen.StartPlaythrough(mathGame, 2);
                                }
                                break;
                            #endregion

                            #region Einstein
                            case (2):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed &&
                                    !Guide.IsTrialMode)
                                {
                                    mathGame.gameState = GameState.Play;
                                    mathGame.playScreen.StartPlaythrough(mathGame, 3);
                                }
                                break;
                            #endregion
                        }
                        break;
                    #endregion

                    #region Case 3 (Network Play)
                    case (3):
                        switch (Position)
                        {
                            #region Position 0
                            case (0):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    // The network page starts a playthrough exactly like the local
                                    // page, with the same levels 1 to 3 and the same trial checks.
                                    mathGame.gameState = GameState.Play;
                                    mathGame.playScreen.StartPlaythrough(mathGame, 1);
                                }
                                break;
                            #endregion

                            #region Position 1
                            case (1):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed &&
                                    !Guide.IsTrialMode)
                                {
                                    mathGame.gameState = GameState.Play;
                                    mathGame.playScreen.StartPlaythrough(mathGame, 2);
                                }
                                break;
                            #endregion

                            #region Position 2
                            case (2):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed &&
                                    !Guide.IsTrialMode)
                                {
                                    mathGame.gameState = GameState.Play;
                                    mathGame.playScreen.StartPlaythrough(mathGame, 3);
                                }
                                break;

                            #endregion
                        }
                        break;
                    #endregion

                    #region Case 4 (Progress Screen)
                    case (4):
                        switch (Position)
                        {
                            #region Position 0
                            case (0):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    // A new HighScoreScreen is built from mScores on each press,
                                    // before the state switches to it.
                                    mathGame.scoreScreen = new HighScoreScreen(mathGame.mScores, 1);
                                    mathGame.gameState = GameState.ScoreScreen;
                                }
                                break;
                            #endregion

                            #region Position 1
                            case (1):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    // Only gameState changes for this and the other progress and
                                    // help entries; no screen object is created here.
                                    mathGame.gameState = GameState.AwardmentScreen;
                                }
                                break;
                            #endregion

                            #region Position 2
                            case (2):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    mathGame.gameState = GameState.StatScreen;
                                }
                                break;

                            #endregion
                        }
                        break;
                    #endregion

                    #region Case 5 (Help Screen)
                    case (5):
                        switch (Position)
                        {
                            #region Position 0
                            case (0):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    mathGame.gameState = GameState.HowToPlayScreen;
                                }
                                break;
                            #endregion

                            #region Position 1
                            case (1):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    mathGame.gameState = GameState.AwardmentHelpScreen;
                                }
                                break;
                            #endregion

                            #region Position 2
                            case (2):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    mathGame.gameState = GameState.AllOtherInfoScreen;
                                }
                                break;
                            #endregion

                            #region Position 3
                            case (3):
                                if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                                    mathGame.OldPad.Buttons.A == ButtonState.Pressed)
                                {
                                    // Flips Active and pauses or resumes mathGame.music to match.
                                    // No label exists for this slot in the ordinary constructor's
                                    // Mode 5 cases.
                                    if (Active)
                                    {
                                        Active = false;
                                        mathGame.music.Pause();
                                    }
                                    else
                                    {
                                        Active = true;
                                        mathGame.music.Resume();
                                    }
                                }
                                break;
                            #endregion
                        }
                        break;
                    #endregion
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            // Draws the frame for the current State into Location, then the label in black. Under
            // SpriteBatch's default deferred ordering the later call is drawn over the earlier
            // one, so the text sits on the button.
            spriteBatch.Draw(mathGame.Buttons, Location, Source[State], Color.White);
            spriteBatch.DrawString(mathGame.Pericles, this.Text, this.TextLocation, Color.Black);
        }
        #endregion
    }
}
