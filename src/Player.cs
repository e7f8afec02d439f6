/*
 * Holds one player's in-game state: identity, chosen answer, score, chain and multiplier, HUD
 * positions in one of four screen corners, and the Marker and AnswerTab that show the answer.
 * Local and network players use different constructors, and a player built from a bare Gamer has
 * no ID or AnswerTab until Initialise assigns them. During a question, Update reads the player's
 * own gamepad, while NetworkUpdate expects Choice to be set from outside. Both lock in the first
 * Choice other than 4, record when it came and whether it matches the play screen's correct
 * choice, and refresh the multiplier until then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace XboxMathGames
{
    public class Player
    {
        #region DataMembers
        /// <summary>
        /// ID 0 to 3 selects the HUD corner and, in the network constructor and Initialise, the
        /// PlayerIndex. Any other value leaves both positions at zero.
        /// </summary>
        public int ID;
        public bool isPlaying = false;

        public string Name;
        /// <summary>
        /// Update maps 0 to 3 to the X, A, Y and B buttons, and 4 means no answer yet. The field
        /// starts at 0, so it must be set to 4 before a question, or the first update locks in
        /// answer 0.
        /// </summary>
        public int Choice;
        public int Score;
        /// <summary>
        /// Each step adds 0.2 × difficulty to Multiplier. This class only ever sets it to 0.
        /// </summary>
        public int Chain;

        public Vector2 ScoreLocation;
        public Vector2 MultiplierLocation;

        public PlayerIndex PlayerIndex;

        /// <summary>
        /// Once true, both update methods stop reading answers and stop recomputing Multiplier.
        /// Nothing in this class sets it back to false.
        /// </summary>
        public bool hasAnswered;
        public bool isCorrect;

        public bool Initialised;
        public bool isLocal;

        public double AnswerTime;
        public double Multiplier;

        /// <summary>
        /// Null until the first answer locks in, which is why Draw tests it.
        /// </summary>
        public Marker Marker;
        public AnswerTab AnswerTab;

        public AvatarDescription avatarDescription;
        public AvatarRenderer avatarRenderer;
        public AvatarAnimation avatarAnimation;

        public Gamer Gamer;

        public Stats Stats;
        public Awardments Awardments;
        #endregion

        /// <summary>
        /// Shared across all players and raised by each Initialise call; the constructors leave it
        /// unchanged.
        /// </summary>
        public static int PlayersInitialised = 0;

        #region Constructors
        /// <summary>
        /// Constructor for local players
        /// </summary>
        public Player(int id, Gamer gamer, PlayerIndex playerIndex)
        {
            this.ID = id;
            this.Gamer = gamer;

            // The tab is built from the ID, so it must come after ID is assigned.
            this.AnswerTab = new AnswerTab(this.ID);

            this.hasAnswered = false;
            this.Chain = 0;
            this.isLocal = true;

            PlayerIndex = playerIndex;

            // Corners: 0 top-left (80,45), 1 top-right (1010,45), 2 bottom-left (80,510), 3
            // bottom-right (1010,510). The multiplier sits 75 pixels below the score. This
            // constructor keeps the PlayerIndex it was given rather than deriving it from the ID.
            switch (this.ID)
            {
                case 0:
                    ScoreLocation = new Vector2(80, 45);
                    MultiplierLocation = new Vector2(80, 120);
                    break;
                case 1:
                    ScoreLocation = new Vector2(1010, 45);
                    MultiplierLocation = new Vector2(1010, 120);
                    break;
                case 2:
                    ScoreLocation = new Vector2(80, 510);
                    MultiplierLocation = new Vector2(80, 585);
                    break;
                case 3:
                    ScoreLocation = new Vector2(1010, 510);
                    MultiplierLocation = new Vector2(1010, 585);
                    break;
            }

            this.Initialised = true;
        }

        /// <summary>
        /// Constructor for network players
        /// </summary>
        public Player(int id, NetworkGamer gamer)
        {
            this.ID = id;
            this.Gamer = gamer;
            // Network players are marked as playing at once; the local constructor leaves
            // isPlaying false.
            this.isPlaying = true;

            this.AnswerTab = new AnswerTab(this.ID);

            this.hasAnswered = false;
            this.Chain = 0;

            if (gamer.IsLocal)
            {
                this.isLocal = true;
                // The local gamer's SignedInGamer.Tag must already hold a Player, and that
                // player's Stats object is shared with this one. A null Tag or a Tag of another
                // type makes this line throw.
                this.Stats = ((Player)((LocalNetworkGamer)gamer).SignedInGamer.Tag).Stats;
            }
            else
            {
                this.isLocal = false;
            }

            // Here PlayerIndex comes from the session ID, not from the controller the gamer holds.
            switch (this.ID)
            {
                case 0:
                    ScoreLocation = new Vector2(80, 45);
                    MultiplierLocation = new Vector2(80, 120);
                    PlayerIndex = PlayerIndex.One;
                    break;
                case 1:
                    ScoreLocation = new Vector2(1010, 45);
                    MultiplierLocation = new Vector2(1010, 120);
                    PlayerIndex = PlayerIndex.Two;
                    break;
                case 2:
                    ScoreLocation = new Vector2(80, 510);
                    MultiplierLocation = new Vector2(80, 585);
                    PlayerIndex = PlayerIndex.Three;
                    break;
                case 3:
                    ScoreLocation = new Vector2(1010, 510);
                    MultiplierLocation = new Vector2(1010, 585);
                    PlayerIndex = PlayerIndex.Four;
                    break;
            }

            this.Initialised = true;
        }

        /// <summary>
        /// Constructor for a non-local gamer
        /// </summary>
        public Player(Gamer gamer)
        {
            this.Gamer = gamer;

            this.hasAnswered = false;
            this.Chain = 0;

            this.isLocal = false;
            // This player has no ID or AnswerTab, so Update, NetworkUpdate and Draw cannot run
            // until Initialise is called.
            this.Initialised = false;
        }
        #endregion

        #region Initialise
        public void Initialise(int id)
        {
            // The counter goes up on every call, including repeated calls for the same player.
            PlayersInitialised++;

            this.ID = id;
            // A new tab replaces any earlier one, along with its state.
            this.AnswerTab = new AnswerTab(this.ID);

            switch (this.ID)
            {
                case 0:
                    ScoreLocation = new Vector2(80, 45);
                    MultiplierLocation = new Vector2(80, 120);
                    PlayerIndex = PlayerIndex.One;
                    break;
                case 1:
                    ScoreLocation = new Vector2(1010, 45);
                    MultiplierLocation = new Vector2(1010, 120);
                    PlayerIndex = PlayerIndex.Two;
                    break;
                case 2:
                    ScoreLocation = new Vector2(80, 510);
                    MultiplierLocation = new Vector2(80, 585);
                    PlayerIndex = PlayerIndex.Three;
                    break;
                case 3:
                    ScoreLocation = new Vector2(1010, 510);
                    MultiplierLocation = new Vector2(1010, 585);
                    PlayerIndex = PlayerIndex.Four;
                    break;
            }

            this.Initialised = true;
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Local player only
        /// </summary>
        public void Update(GameTime gameTime, MathGame mathGame)
        {
            // Local players only, since input is read from this player's own PlayerIndex.
            if (!this.hasAnswered)
            {
                // Buttons are read only while answers are shown and the question time has not run
                // out.
                if (mathGame.playScreen.areAnswersDisplayed
                    && mathGame.playScreen.questionTime < mathGame.playScreen.questionLength)
                {
                    // Buttons are tested X, A, Y, B in that order. If several are down in one
                    // frame, the last match wins (B over Y over A over X), and the answer cue
                    // plays once for each pressed button.
                    if (GamePad.GetState(this.PlayerIndex).Buttons.X == ButtonState.Pressed)
                    {
                        Choice = 0;
                        mathGame.soundBank.PlayCue("AnswerNoise");
                    }

                    if (GamePad.GetState(this.PlayerIndex).Buttons.A == ButtonState.Pressed)
                    {
                        Choice = 1;
                        mathGame.soundBank.PlayCue("AnswerNoise");
                    }

                    if (GamePad.GetState(this.PlayerIndex).Buttons.Y == ButtonState.Pressed)
                    {
                        Choice = 2;
                        mathGame.soundBank.PlayCue("AnswerNoise");
                    }

                    if (GamePad.GetState(this.PlayerIndex).Buttons.B == ButtonState.Pressed)
                    {
                        Choice = 3;
                        mathGame.soundBank.PlayCue("AnswerNoise");
                    }
                }

                // This test sits outside the time window, so a Choice set by other code still
                // locks in here.
                if (Choice != 4)
                {
                    this.hasAnswered = true;

                    this.AnswerTime = mathGame.playScreen.questionTime;

                    // Locking in happens once per answer: hasAnswered blocks re-entry, and the
                    // Marker and tab are created or changed a single time.
                    this.Marker = new Marker(this.ID, mathGame.playScreen);
                    this.AnswerTab.Change(Choice);

                    if (Choice == mathGame.playScreen.correctChoice)
                    {
                        isCorrect = true;
                    }
                    else
                    {
                        isCorrect = false;
                    }
                }

                // Recomputed every frame until the answer locks, then frozen. With Chain 3 and
                // difficulty 2 it gives 1 + 3 × 0.2 × 2 = 2.2; Chain 0 always gives 1.
                this.Multiplier = 1 + this.Chain * 0.2 * mathGame.playScreen.difficulty;
            }

            // The tab is updated every frame, whether or not the player has answered.
            this.AnswerTab.Update(gameTime);
        }

        /// <summary>
        /// Network gamer only
        /// </summary>
        public void NetworkUpdate(GameTime gameTime, PlayScreen playScreen)
        {
            if (this.avatarAnimation != null)
            {
                // Runs only once an animation has been assigned; the true argument makes it loop.
                this.avatarAnimation.Update(gameTime.ElapsedGameTime, true);
            }

            if (!this.hasAnswered)
            {
                // No gamepad is read here. Choice must be filled from outside, and the same
                // lock-in and multiplier rules as Update then apply.
                if (Choice != 4)
                {
                    this.hasAnswered = true;
                    this.AnswerTime = playScreen.questionTime;

                    this.Marker = new Marker(this.ID, playScreen);
                    this.AnswerTab.Change(Choice);

                    if (Choice == playScreen.correctChoice)
                    {
                        isCorrect = true;
                    }
                    else
                    {
                        isCorrect = false;
                    }
                }

                this.Multiplier = 1 + this.Chain * 0.2 * playScreen.difficulty;
            }

            this.AnswerTab.Update(gameTime);
        }

        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            spriteBatch.DrawString(mathGame.SegoeUIMono, this.Score.ToString(), ScoreLocation, Color.Black);
            // Multiplier is shown with default double formatting after an x, for example x2.2.
            spriteBatch.DrawString(mathGame.SegoeUIMono, "x" + this.Multiplier.ToString(), MultiplierLocation, Color.Black);

            if (this.Marker != null)
            {
                this.Marker.Draw(spriteBatch, mathGame);
            }
            this.AnswerTab.Draw(spriteBatch, mathGame);
        }
        #endregion
    }
}
