/*
 * Runs the game's top-level loop. It sets up a 1280 by 720 window, loads every texture, font and
 * audio bank, and then each frame sends input, update and drawing to the screen object that
 * matches gameState. When gamers sign in or out, the play, stat and awardment screens are rebuilt
 * and playScreen.players is filled in sign-in order, with each player's avatar loaded
 * asynchronously. On the front screen, a Start press from a controller that already has a player
 * makes that controller the menu controller and calls Reset. Reset creates the menu, may start
 * online score syncing and prompts for a storage device, and the Menu state is entered only once a
 * device is selected. The screens receive this instance on each Update and Draw call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EasyStorage;

namespace XboxMathGames
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class MathGame : Microsoft.Xna.Framework.Game
    {

        #region members

        public GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        public Texture2D TimerFrame;
        public Texture2D TimerBarTexture;
        public Texture2D TimerEndPiece;
        public Texture2D TimerMarkers;
        public Texture2D LevelProgressBars;
        public Texture2D RoundStatsBox;
        public Texture2D EndGameStats;
        public Texture2D GameScreen;
        public Texture2D ChainMarkers;
        public Texture2D AnswerChoice;
        public Texture2D AnswerBox;
        public Texture2D RightAnswerBackground;
        public Texture2D SquareRootSymbol;
        public Texture2D AllOtherInfo;
        public Texture2D StartScreen;
        public Texture2D MenuBackground;
        public Texture2D Awardments;
        public Texture2D AwardmentCursor;
        public Texture2D StatBackground;
        public Texture2D Buttons;
        public Texture2D AwardmentBackGround;
        public Texture2D HelpAwardmentsBackground;
        public Texture2D HowToPlayScreen;
        public Texture2D NetworkScreen;
        public Texture2D NetworkScreenSearch;
        public Texture2D NetworkScreenLobby;
        public Texture2D BuyNow;
        public Texture2D GameLobby;
        /// <summary>
        /// Holds four textures, at indices 0 to 3, which LoadContent fills.
        /// </summary>
        public Texture2D[] ScoreBackground;

        public SpriteFont SegoeUIMono;
        public SpriteFont Pericles;
        public SpriteFont Pericles18;
        public SpriteFont Kootenay;
        public SpriteFont QuartzMS;

        public TopScoreListContainer mScores;
        public OnlineDataSyncManager mSyncManager;
        public StatsCollection statsCollection;
        public AwardmentCollection awardmentsCollection;
        public AwardmentScreen awardmentScreen;
        public HighScoreScreen scoreScreen;
        public MenuScreen menuScreen;
        public PlayScreen playScreen;
        public StatScreen statScreen;

        public GameState gameState;

        /// <summary>
        /// Both are read only from the menuPlayerControl pad. Update moves CurrentPad into OldPad
        /// before reading, so "Released now and Pressed before" fires once, on the frame a button
        /// is let go.
        /// </summary>
        public GamePadState CurrentPad;
        public GamePadState OldPad;
        //Each controller's state at the last front screen frame, so that holding Start acts once
        GamePadState[] OldFrontPads = new GamePadState[4];
       
        public IAsyncSaveDevice saveDevice;

        public TextManagement TextManager;
        public CollisionManagement CollisionManager;

        public AudioEngine audioEngine;
        public WaveBank waveBank;
        public SoundBank soundBank;
        public Cue music;
        public Cue collisionsound;
        public Cue scoreSound;
        /// <summary>
        /// Starts true and is cleared the first time the Menu state plays the music cue, so the cue
        /// is started only once.
        /// </summary>
        public bool needsMusicStart = true;

        /// <summary>
        /// Used only for the random physics objects spawned on the front screen; it is created in
        /// Initialize.
        /// </summary>
        Random rand;

        public Networking networker;
        /// <summary>
        /// Gates the push of player stats into mScores while in the Menu state; any other state
        /// sets it back to false.
        /// </summary>
        bool SecretsUpdated;
        /// <summary>
        /// The actual ID of the player who controls the menus, on a per-game basis
        /// </summary>
        public PlayerIndex menuPlayerControl;

        #endregion

         #region initialization

        /// <summary>
        /// Fixes the back buffer at 1280 by 720, which the hard-coded draw rectangle and spawn
        /// ranges in this class rely on, and hooks the sign-in events before any gamer is
        /// processed.
        /// </summary>
        public MathGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.ApplyChanges();

            // The gamer services component must run for SignedInGamer events, Guide calls and
            // avatar loading to work.
            Components.Add(new GamerServicesComponent(this));

            //Set the events to create a player when a new gamer signs in or when the player gamer signs back in
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);


        }//MAIN CONSTRUCTOR

        /// <summary>
        /// Handles a new sign-in. On the front screen the gamer is simply appended as the next
        /// player. In any other state everything is rebuilt from the full list of signed-in gamers,
        /// which already includes the new one.
        /// </summary>
        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            if (gameState == GameState.FrontScreen)
            {
                createPlayer(e.Gamer);
            }
            else{
            //New gamer signed in outside the front screen: reset the screens
                networker = new Networking();
                gameState = GameState.FrontScreen;
                playScreen = new PlayScreen();
                statScreen = new StatScreen();
                awardmentScreen = new AwardmentScreen();
                // A null menuScreen means no controller owns the menus; SignedInGamer_SignedOut
                // checks for this, and Reset creates a fresh menu.
                menuScreen = null;

                //make a new player for each gamer
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    // The new PlayScreen starts with a null players array, so the first
                    // createPlayer call allocates it and later calls append in turn.
                    createPlayer(gamer);
                }
            }
        }
        /// <summary>
        /// Appends a Player at slot playersCount and raises the count. The count after the
        /// increment is one more than the slot, and that value picks which avatar callback is
        /// started. For example, with two players already present, the gamer goes into slot 2 with
        /// id 2, the count becomes 3, and LoadGamer3Avatar is used.
        /// </summary>
        void createPlayer(SignedInGamer gamer)
        {
            //make sure the players collection is made
             if (playScreen.players == null)
             {
                 playScreen.players = new Player[4];
             }
            // The Player gets its slot number, the gamer and the controller the gamer is signed in
            // on; IdFromController later maps a controller back to this slot.
            playScreen.players[playScreen.playersCount] = new Player(playScreen.playersCount, gamer,  gamer.PlayerIndex );
            playScreen.playersCount +=1;
            //Load the avatars associated with all the currently signed in gamers and update teh tag for the gamer
            if (playScreen.playersCount == 1)
            {
                // Each callback passes a fixed 1-based position to LoadGamerAvatar, so the
                // asynchronous result is written into the slot that was just filled.
                AvatarDescription.BeginGetFromGamer(gamer, LoadGamer1Avatar, null);
            }
            else if (playScreen.playersCount == 2)
            {
                AvatarDescription.BeginGetFromGamer(gamer, LoadGamer2Avatar, null);
            }
            else if (playScreen.playersCount == 3)
            {
                AvatarDescription.BeginGetFromGamer(gamer, LoadGamer3Avatar, null);
            }
            else if (playScreen.playersCount == 4)
            {
                AvatarDescription.BeginGetFromGamer(gamer, LoadGamer4Avatar, null);
            }

            // The gamer's Tag points back to its Player so the gamer object can find its player.
            gamer.Tag = playScreen.players[playScreen.playersCount - 1];
        }

        //If no gamer controls the menus yet (front screen) or the menu controlling gamer signs out,
        //reset everything and return to the front screen; then mark every player whose gamer is no longer signed in as quit
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            // The || short-circuits, so when menuScreen is null the players array is not indexed.
            // Otherwise the menu controller's player is looked up, and a full reset happens if
            // that player's gamer is no longer signed in.
            if( menuScreen == null || !Gamer.SignedInGamers.Contains(playScreen.players[playScreen.IdFromController(menuPlayerControl)].Gamer))
            {
                //reset to the state of the first load
                networker = new Networking();
                gameState = GameState.FrontScreen;
                playScreen = new PlayScreen();
                // Unlike the sign-in reset, this allocates the array here; createPlayer then sees
                // it as non-null and fills it from slot 0.
                playScreen.players = new Player[4];
                statScreen = new StatScreen();
                awardmentScreen = new AwardmentScreen();
                menuScreen = null;

                //make a new player for each gamer
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    createPlayer(gamer);
                }

            }

            // Walks all four controllers; PlayerIndex values One to Four are consecutive, so ++
            // steps through them.
            for(PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index ++) 
            {
                // A result of 4 is how this code recognises a controller with no player. After a
                // full reset every remaining player belongs to a signed-in gamer, so only the
                // non-reset path can mark players here.
                if (playScreen.IdFromController(index) != 4 && !Gamer.SignedInGamers.Contains(playScreen.players[playScreen.IdFromController(index)].Gamer))
                {
                    playScreen.players[playScreen.IdFromController(index)].Name = "Quit";
                    playScreen.players[playScreen.IdFromController(index)].isPlaying = false;
                }
            
            }
        }

        /// <summary>
        /// Loads the avatar of the gamer at the given player position (1 to 4)
        /// </summary>
        void LoadGamerAvatar(IAsyncResult result, int number)
        {
            // number runs from 1 to 4, so the slot is number - 1.
            Player thePlayer = playScreen.players[number - 1];
            // Completes the request that createPlayer started; the callback runs when the avatar
            // data is ready.
            thePlayer.avatarDescription =
                AvatarDescription.EndGetFromGamer(result);

            // A renderer, animation and matrices are set up only for a valid description;
            // otherwise the player keeps no new renderer.
            if (thePlayer.avatarDescription != null &&
                thePlayer.avatarDescription.IsValid)
            {
                thePlayer.avatarRenderer = new AvatarRenderer(thePlayer.avatarDescription, true);
                thePlayer.avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand1);
                // Turns the avatar half a turn about the vertical axis so it faces the camera,
                // which sits on the positive z side.
                thePlayer.avatarRenderer.World = Matrix.CreateRotationY(MathHelper.ToRadians(180));
                // Uses a 45 degree field of view at the viewport's aspect ratio, with clip planes
                // at 0.01 and 200.
                thePlayer.avatarRenderer.Projection = Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians(45.0f), GraphicsDevice.Viewport.AspectRatio,
                    0.01f, 200.0f);
                // The camera and its target share the same x, so the view looks straight down the
                // z axis. Only the camera's x changes with the player position: 1.5 - 0.6 * number
                // gives 0.9, 0.3, -0.3 and -0.9 for players 1 to 4. Each avatar at the origin
                // therefore shows at a different horizontal spot, 0.6 units apart.
                thePlayer.avatarRenderer.View = Matrix.CreateLookAt(
                    new Vector3((1.5f - number * .6f), 0.3f, 3.50f),
                    new Vector3((1.5f - number * .6f), 0.3f, 0f),
                    Vector3.Up);
            }
        }

        //Load the avatars associated with each gamer (only up to 4)
        void LoadGamer1Avatar(IAsyncResult result)
        {
            // These four wrappers fit the AsyncCallback signature, which cannot carry the player
            // position.
            LoadGamerAvatar(result, 1);
        }

        void LoadGamer2Avatar(IAsyncResult result)
        {
            LoadGamerAvatar(result, 2);
        }
        void LoadGamer3Avatar(IAsyncResult result)
        {
            LoadGamerAvatar(result, 3);
        }

        void LoadGamer4Avatar(IAsyncResult result)
        {
            LoadGamerAvatar(result, 4);
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Builds the same starting set of objects that the sign-in and sign-out resets
            // rebuild, plus the managers that live for the whole run.
            networker = new Networking();
            gameState = GameState.FrontScreen;
            playScreen = new PlayScreen();
            statScreen = new StatScreen();
            awardmentScreen = new AwardmentScreen();
            // The sync manager is added as a component so the framework updates it; Reset checks
            // its Enabled flag before starting it.
            mSyncManager = new OnlineDataSyncManager(0, this);
            Components.Add(mSyncManager);
            TextManager = new TextManagement();
            CollisionManager = new CollisionManagement();
            rand = new Random();

            // base.Initialize initializes the registered components, including gamer services and
            // the sync manager, and leads to LoadContent.
            base.Initialize();
        }


        //once on the front screen, game can reset after a player is chosen
        public void Reset()
        {
            // A new menu is made on each call, which also marks that a menu controller now exists
            // for SignedInGamer_SignedOut.
            menuScreen = new MenuScreen(this);


            // Players store their gamer as a Gamer; it is cast to SignedInGamer so that Live
            // sign-in and privileges can be read.
            SignedInGamer gamer = (SignedInGamer)playScreen.players[playScreen.IdFromController(menuPlayerControl)].Gamer;
            // start syncing scores if the full game runs and the gamer may play online
            if (!Guide.IsTrialMode
                             && gamer.IsSignedInToLive
                             && gamer.Privileges.AllowOnlineSessions
                             && mSyncManager.Enabled == false)
                         {      
                             // Syncing starts only in the full game, for a Live gamer allowed
                             // online sessions, and only if the manager is not already running.
                             // Its Enabled flag blocks a second start on a later Reset.
                             mSyncManager.start(gamer, mScores);

                         }

            SharedSaveDevice saveDeviceTmp;

            // Best practice is to set these first before creating the first device
            // you wish to support as these can, and do, get filter out languages
            // not support for that device.
            EasyStorageSettings.SetSupportedLanguages(Language.Japanese,
                Language.English,
                Language.Spanish,
                Language.German,
                Language.French,
                Language.Italian);

            // Each call to Reset creates and registers another storage device component and makes
            // it the current saveDevice.
            saveDeviceTmp = new SharedSaveDevice();
            Components.Add(saveDeviceTmp);
            saveDevice = saveDeviceTmp;

            // Handles Cancel, Disconnect and device selected messages
            saveDeviceTmp.DeviceSelectorCanceled += (s, e) =>
            {
                // Both a cancelled selector and a disconnected device answer with Force, so the
                // player is asked for a device again rather than going on without storage.
                e.Response = SaveDeviceEventResponse.Force;
            };
            saveDeviceTmp.DeviceDisconnected += (s, e) =>
            {
                e.Response = SaveDeviceEventResponse.Force;
            };

            // Opens the device selector; the state stays FrontScreen until the DeviceSelected
            // handler below runs.
            saveDeviceTmp.PromptForDevice();

      
            // The move to the Menu state happens only here, once a device has been chosen, and the
            // device is published through Global.SaveDevice.
            saveDeviceTmp.DeviceSelected += (s, e) =>
            {
                Global.SaveDevice = (SaveDevice)s;
                gameState = GameState.Menu;
            };
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // The one sprite batch that Draw passes to every screen.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            TimerFrame = Content.Load<Texture2D>("TimerFrame");
            TimerBarTexture = Content.Load<Texture2D>("TimerBar");
            AnswerChoice = Content.Load<Texture2D>("AnswerChoice");
            TimerEndPiece = Content.Load<Texture2D>("TimerEndPiece");
            TimerMarkers = Content.Load<Texture2D>("TimerMarkers");
            GameScreen = Content.Load<Texture2D>("GameScreen");
            ChainMarkers = Content.Load<Texture2D>("ChainMarkers");
            AnswerBox = Content.Load<Texture2D>("AnswerBox");
            Buttons = Content.Load<Texture2D>("Buttons");
            MenuBackground = Content.Load<Texture2D>("MenuBackground");
            ScoreBackground = new Texture2D[4];
            ScoreBackground[0]= Content.Load<Texture2D>("ScoreBackground0");
            ScoreBackground[1] = Content.Load<Texture2D>("ScoreBackground1");
            ScoreBackground[2] = Content.Load<Texture2D>("ScoreBackground2");
            ScoreBackground[3] = Content.Load<Texture2D>("ScoreBackground3");

            StatBackground = Content.Load<Texture2D>("StatBackground");
            RightAnswerBackground = Content.Load<Texture2D>("RightAnswerBackground");
            AwardmentBackGround = Content.Load<Texture2D>("AwardmentsScreen");
            HelpAwardmentsBackground = Content.Load<Texture2D>("HelpAwardmentsBackground");
            HowToPlayScreen = Content.Load<Texture2D>("HowToPlayScreen");
            AllOtherInfo = Content.Load<Texture2D>("AllOtherInfo");
            Awardments = Content.Load<Texture2D>("AwardmentTrophies");
            AwardmentCursor = Content.Load<Texture2D>("AwardmentCursor");
            LevelProgressBars = Content.Load<Texture2D>("LevelProgressBars");            
            SquareRootSymbol = Content.Load<Texture2D>("SquareRootSymbol");
            RoundStatsBox = Content.Load<Texture2D>("RoundStatsBox");
            EndGameStats = Content.Load<Texture2D>("EndGameStats");
            StartScreen = Content.Load<Texture2D>("StartScreen");
            NetworkScreen = Content.Load<Texture2D>("NetworkScreen");
            NetworkScreenSearch = Content.Load<Texture2D>("NetworkScreenSearch");
            NetworkScreenLobby = Content.Load<Texture2D>("NetworkScreenLobby");
            BuyNow = Content.Load<Texture2D>("BUYNOW");
            GameLobby = Content.Load<Texture2D>("GameLobby");
            SegoeUIMono = Content.Load<SpriteFont>("SegoeUIMono");
            Pericles = Content.Load<SpriteFont>("Pericles");
            Pericles18 = Content.Load<SpriteFont>("Pericles18");
            Kootenay = Content.Load<SpriteFont>("Kootenay");
            QuartzMS = Content.Load<SpriteFont>("QuartzMS");
            // The audio engine must exist before the wave and sound banks that are built on it;
            // the path names the settings file inside Content.
            audioEngine = new AudioEngine("Content/AlgebraxAudio.xgs");
            waveBank = new WaveBank(audioEngine, "Content/Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content/Sound Bank.xsb");

            // The music cue is started later, on the first frame in the Menu state; the other two
            // cues are kept as fields.
            music = soundBank.GetCue("GameMusi");
            collisionsound = soundBank.GetCue("MenuBack");
            scoreSound = soundBank.GetCue("ScoreSound");


        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        #endregion

        #region update

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {



                // The old state must be copied before the new read, or OldPad and CurrentPad would
                // match and no edge would ever be seen.
                OldPad = CurrentPad;
                CurrentPad = GamePad.GetState(menuPlayerControl);

            // The back sound plays on a B release outside play, while networker.networkState is
            // neither Play nor Off, and anywhere except the main menu page.
            if (gameState != GameState.Play)
            {
                if (networker.networkState != NetworkState.Play && networker.networkState != NetworkState.Off)
                {
                    if (gameState != GameState.Menu || (gameState == GameState.Menu && menuScreen.Mode != MenuMode.Main))
                    {
                        if (CurrentPad.Buttons.B == ButtonState.Released && OldPad.Buttons.B == ButtonState.Pressed)
                        {
                            soundBank.PlayCue("MenuBack");
                        }
                    }
                }
            }
            #region gameStates

            if (gameState == GameState.Play)
            {
                playScreen.Update(this, gameTime, false);
            }
            if (gameState == GameState.BuyNowScreen)
            {
                // A release of B, A, X or Back on the menu controller leaves the buy screen by
                // closing the game.
                if (CurrentPad.Buttons.B == ButtonState.Released && OldPad.Buttons.B == ButtonState.Pressed ||
                    CurrentPad.Buttons.A == ButtonState.Released && OldPad.Buttons.A == ButtonState.Pressed ||
                    CurrentPad.Buttons.X == ButtonState.Released && OldPad.Buttons.X == ButtonState.Pressed ||
                    CurrentPad.Buttons.Back == ButtonState.Released && OldPad.Buttons.Back == ButtonState.Pressed)
                {
                    // The sound bank is disposed before Exit is called.
                    soundBank.Dispose();
                    Exit();
                }
            }
            if (gameState == GameState.Menu)
            {
                menuScreen.Update(this);
                if (needsMusicStart == true)
                {
                    music.Play();
                    needsMusicStart = false;
                }

                // Copies each complete player's stats into score lists by gamertag. Players with a
                // null entry, null Stats or null Gamer are skipped.
                if(!SecretsUpdated)
                {
                foreach (Player player in playScreen.players)
                {
                    if (player != null)
                        if (player.Stats != null)
                            if (player.Gamer != null)
                            {
                                int[] intStatValues = {player.Stats.QuestionsAnswered, 
                                                           player.Stats.QuestionsCorrect,
                                                           player.Stats.HighestScore,
                                                           player.Stats.GamesPlayed,
                                                           player.Stats.GamesWon,
                                                           player.Stats.Level};
                                double[] doubStatValues = {player.Stats.AverageAnswerTime,
                                                               player.Stats.TotalAnswerTime,
                                                               player.Stats.Skill,
                                                               player.Stats.PercentageCorrect};

                                // The six integer stats go to lists 4 to 9 in the order shown, and
                                // the four double stats then go to lists 10 to 13.
                                int index = 4;
                                foreach (int i in intStatValues)
                                {
                                    TopScoreEntry curEntry = new TopScoreEntry(player.Gamer.Gamertag, i);
                                    mScores.addEntry(index, curEntry, mSyncManager);
                                    index += 1;
                                }
                                foreach (double d in doubStatValues)
                                {
                                    // Doubles are scaled by 100 and truncated to fit an int score.
                                    // For example, a percentage of 0.756 becomes 75, and an
                                    // average time of 2.349 becomes 234.
                                    TopScoreEntry curEntry = new TopScoreEntry(player.Gamer.Gamertag, (int)(d * 100));
                                    mScores.addEntry(index, curEntry, mSyncManager);
                                    index += 1;
                                }
                            }
                }
                }
            }
            else
            {
                // Leaving the Menu state clears the flag, so the stats are pushed again on the
                // next visit.
                SecretsUpdated = false;
            }

            if (gameState == GameState.ScoreScreen)
            {
                scoreScreen.Update(this, mScores);
            }

            if (gameState == GameState.StatScreen)
            {
                statScreen.Update(this);
            }

            if(gameState == GameState.AwardmentScreen)
            {
                awardmentScreen.Update(this);
            }

            if(gameState == GameState.Networking)
            {
                networker.Update(this, gameTime);
            }

            // These three screens are static images whose only control is a B release back to the
            // menu.
            if (gameState == GameState.AwardmentHelpScreen || gameState == GameState.HowToPlayScreen || gameState == GameState.AllOtherInfoScreen )
            {
                if (CurrentPad.Buttons.B == ButtonState.Released && OldPad.Buttons.B == ButtonState.Pressed)
                {
                    gameState = GameState.Menu;
                }
            }

            if (gameState != GameState.FrontScreen)
            {
                // Outside the front screen, stats and awardments are saved on every frame.
                statScreen.Save(this);
                awardmentScreen.Save(this);

            }

            #endregion

            if (gameState == GameState.FrontScreen)
            {
                // Holding A blocks both spawn buttons.
                if (CurrentPad.Buttons.A != ButtonState.Pressed)
                {
                    if (CurrentPad.Buttons.Y == ButtonState.Pressed)
                    {
                        // Holding Y spawns one object on every frame, not once per press.
                        // Random.Next excludes its upper bound, so the first two values run from 2
                        // to 8 and the position runs from 100 to 1139 across and 100 to 619 down,
                        // inside the 1280 by 720 screen. The angle runs from 0 to 2π.
                        CollisionManager.CreateNewPhysicsObject(rand.Next(2, 9), rand.Next(2, 9), (float)(rand.NextDouble() * Math.PI * 2), new Vector2(rand.Next(100, 1140), rand.Next(100, 620)), Pericles);
                        // Next(0, 100) has 100 equally likely results, so a larger extra object
                        // appears on about one frame in a hundred.
                        if (rand.Next(0, 100) == 5)
                        {
                            CollisionManager.CreateNewPhysicsObject(rand.Next(10, 20), rand.Next(50, 100), (float)(rand.NextDouble() * Math.PI * 2), new Vector2(rand.Next(100, 1140), rand.Next(100, 620)), Pericles);
                        }
                    }
                    // X uses a press edge, so each press adds exactly one object.
                    if (CurrentPad.Buttons.X == ButtonState.Pressed && OldPad.Buttons.X == ButtonState.Released)
                    {
                        CollisionManager.CreateNewPhysicsObject(rand.Next(250, 300), rand.Next(50, 100), (float)(rand.NextDouble() * Math.PI * 2), new Vector2(rand.Next(100, 1140), rand.Next(100, 620)), Pericles);
                    }
                }

            }

            #region start screens

            if (gameState == GameState.FrontScreen)
            {
                // All four pads are polled here, not just the menu controller, because on the
                // front screen no controller owns the menus yet.
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                {
                    GamePadState frontPad = GamePad.GetState(index);
                    // Each controller is compared with its own state from the previous
                    // front-screen frame, so holding Start triggers only once.
                    if (frontPad.Buttons.Start == ButtonState.Pressed && OldFrontPads[(int)index].Buttons.Start == ButtonState.Released)
                    {
                        // A controller with a player takes over the menus and starts Reset; a
                        // controller without one opens the sign-in guide instead.
                        if (playScreen.IdFromController(index) != 4)
                        {
                            menuPlayerControl = index;
                            Reset();
                        }
                        else
                        {
                            Guide.ShowSignIn(0x1, false);
                        }
                    }
                    // The state is stored on every front-screen frame, pressed or not, so the next
                    // edge check has a current baseline.
                    OldFrontPads[(int)index] = frontPad;
                }
            }
            #endregion
            #region updates


            // Both managers update in every state, so the physics objects and text keep moving on
            // all screens.
            CollisionManager.Update(this);
            TextManager.Update(this, gameTime);

            // The XACT engine is updated once per frame so that cues keep playing.
            audioEngine.Update();

            #endregion

            base.Update(gameTime);
        }

        #endregion

        #region draw

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Everything is drawn inside one Begin and End pair, so drawing order decides
            // layering: the current screen first, then physics objects, then text on top.
            spriteBatch.Begin();

                if (gameState == GameState.FrontScreen)
                {
                    spriteBatch.Draw(StartScreen, new Vector2(0, 0), Color.White);
                }

                if (gameState == GameState.Play)
                {
                    playScreen.Draw(spriteBatch, this);
                }

                if (gameState == GameState.ScoreScreen)
                {
                    scoreScreen.Draw(spriteBatch, this);
                }

                if (gameState == GameState.Menu)
                {
                        menuScreen.Draw(spriteBatch, this);
                }

                if (gameState == GameState.StatScreen)
                {
                    statScreen.Draw(spriteBatch, this);
                }

                if (gameState == GameState.AwardmentScreen)
                {
                    awardmentScreen.Draw(spriteBatch, this);
                }

                if (gameState == GameState.AwardmentHelpScreen)
                {
                    spriteBatch.Draw(HelpAwardmentsBackground, new Vector2(0, 0), Color.White);
                }

                if (gameState == GameState.HowToPlayScreen)
                {
                    spriteBatch.Draw(HowToPlayScreen, new Vector2(0, 0), Color.White);
                }

                if (gameState == GameState.AllOtherInfoScreen)
                {
                    spriteBatch.Draw(AllOtherInfo, new Vector2(0, 0), Color.White);
                }
            
               if (gameState == GameState.Networking)
                {
                    networker.Draw(spriteBatch, this);
                }
                if (gameState == GameState.BuyNowScreen)
                {
                    // The buy image is stretched to the full 1280 by 720 back buffer.
                    spriteBatch.Draw(BuyNow, new Rectangle(0, 0, 1280, 720), Color.White);
                }


                // Physics objects are drawn in every state, over whichever screen was drawn above.
                CollisionManager.Draw(spriteBatch, this);

            TextManager.Draw(spriteBatch, this);
                

            spriteBatch.End();
            
            base.Draw(gameTime);
        }

        #endregion
    }
}
