/*
 * Runs the networked multiplayer mode: a lobby where up to four gamers create, find, join and
 * ready up for a session, and a game where the host simulates play and sends its state to the
 * clients. Each frame, Update first waits until the score sync has stopped. It then either drives
 * the title, search and lobby menus or, once the session is playing, runs UpdateNetworkSession. On
 * every machine, UpdateNetworkSession turns the local pad into an answer choice; clients send that
 * choice to the host. The host runs the PlayScreen simulation and sends scores, markers, question
 * state and stats back as one packet. Clients read that packet into their own PlayScreen, so the
 * field order in UpdateServer and ClientReadGameStateFromServer must stay identical.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace XboxMathGames
{
    public class Networking
    {
        /// <summary>
        /// Chooses which loop Update and Draw run, Play or Titlescreen; the session's Playing state
        /// switches it to Play and SessionEndedEventHandler switches it back to Titlescreen.
        /// </summary>
        public NetworkState networkState;

        /// <summary>
        /// Null whenever no session has been created or joined; the title, search and lobby menus
        /// pick their screen from this and availableSessions.
        /// </summary>
        public NetworkSession networkSession;
        /// <summary>
        /// Non-null only while the search results list is shown; it is disposed and cleared when a
        /// session is joined or the list is left.
        /// </summary>
        public AvailableNetworkSessionCollection availableSessions;
        /// <summary>
        /// Index into availableSessions of the highlighted entry, kept between 0 and Count - 1 by
        /// HandleAvailableSessionsInput.
        /// </summary>
        public int selectedSessionIndex;

        /// <summary>
        /// One reader and one writer are shared by all sends and receives; everything written
        /// before a SendData call goes out together in that one packet.
        /// </summary>
        public PacketReader packetReader = new PacketReader();
        public PacketWriter packetWriter = new PacketWriter();
        /// <summary>
        /// Next slot to hand to a non-host gamer in HandleLobbyInput; that method resets it to 1 on
        /// each call, because slot 0 belongs to the host.
        /// </summary>
        private int nextPlayerID = 1;
        /// <summary>
        /// Stays false until the score sync manager confirms it has stopped; Update does nothing
        /// else until then.
        /// </summary>
        bool ScoreSyncStopped = false;
        /// <summary>
        /// Set when a playthrough starts; with delay it counts frames before the round and game
        /// stats objects are rebuilt.
        /// </summary>
        bool begin = false;
        int delay = 0;
        /// <summary>
        /// Local copy of the game state: the host simulates into it and clients overwrite it from
        /// received packets. Slots in players are indexed by Player.ID.
        /// </summary>
        private PlayScreen playScreen;

        /// <summary>
        /// Counts the frames spent in the Play loop.
        /// </summary>
        private int debugFrame;

        private List<Player> debugPlayerList = new List<Player>();

        /// <summary>
        /// Gamertags copied each Play frame for slots 0 to playersCount - 1.
        /// </summary>
        public string[] playerTags = new string[4];

        /// <summary>
        /// Ranges over 1 to 3, cycled by LB in the lobby, and indexes difficulties; it is passed to
        /// StartPlaythrough when the game begins.
        /// </summary>
        public int networkDifficulty = 1;
        /// <summary>
        /// Index 0 is left unset, because networkDifficulty never reaches 0.
        /// </summary>
        public string[] difficulties = new string[4];

        public Networking()
        {
            // Four player slots, one per possible gamer in a session, matching the maxGamers of 4
            // used in CreateSession.
            playScreen = new PlayScreen();
            playScreen.players = new Player[4];

            difficulties[1] = "Easy";
            difficulties[2] = "Medium";
            difficulties[3] = "Einstein!";
        }

        public void Update(MathGame mathGame, GameTime gameTime)
        {
            // The check below fires on the frame Back is let go: it is released now and was
            // pressed on the previous frame. The menu handlers use the same pattern, so each press
            // acts once.
            GamePadState gamePadState = mathGame.CurrentPad;
            // Releasing Back destroys the network session and resets the network screen.
            if (gamePadState.Buttons.Back == ButtonState.Released)
            {
                if (mathGame.OldPad.Buttons.Back == ButtonState.Pressed && networkSession != null)
                {
                    // This teardown also replaces mathGame.networker, so the next frame starts
                    // from a fresh Networking with ScoreSyncStopped false and the sync stopped
                    // again.
                    playScreen.EndPlaythrough(mathGame, false);
                    playScreen.statsTime = 0;

                    foreach (NetworkGamer player in networkSession.AllGamers)
                    {
                        player.Tag = null;
                    }

                    networkSession.Dispose();
                    networkSession = null;

                    playScreen = new PlayScreen();
                    mathGame.networker = new Networking();
                    return;
                }
            }

            // Stop the score sync first, and go no further until it has stopped.
            if (ScoreSyncStopped == false)
            {
                // isStopping guards against asking for a stop again on every frame while one is
                // already pending; SyncStopped flips the flag when the stop completes.
                if (mathGame.mSyncManager.isStopping() == false)
                {
                    mathGame.mSyncManager.stop(new AfterStopDelegate(() =>
                    {
                        SyncStopped();
                    }), false);
                }
            }
            else
            {
                // Behave differently depending on whether or not a network session is active
                // playing network gamemode loop
                if (networkState == NetworkState.Play)
                {
                    // Sends and receives all network traffic for this frame; it may leave
                    // networkSession null if the session ended during its update.
                    UpdateNetworkSession(mathGame, gameTime);

                    // Only the first playersCount slots are filled, so later entries of playerTags
                    // keep their old values.
                    for (int i = 0; i < playScreen.playersCount; i++)
                    {
                        playerTags[i] = playScreen.players[i].Gamer.Gamertag.ToString();
                    }

                    if (begin == true)
                    {
                        // begin is set with delay 0 when play starts, and delay rises by one per
                        // frame. The stats objects are therefore rebuilt on the sixth Play frame
                        // (delay 0 to 5 takes five frames), after StartPlaythrough has had time to
                        // set up the players they read.
                        if (delay == 5)
                        {
                            playScreen.roundStats = new RoundStats(playScreen);
                            playScreen.gameStats = new EndGameStats(playScreen);
                            playScreen.networkGameStats = new RoundStats(playScreen);
                            begin = false;
                        }
                        else
                        {
                            delay++;
                        }
                    }
                    GamePadState newPad = mathGame.CurrentPad;
                    if (newPad.Buttons.Back == ButtonState.Released)
                    {
                        if (mathGame.OldPad.Buttons.Back == ButtonState.Pressed)
                        {
                            // Passes whether the end-of-game stats are showing, so EndPlaythrough
                            // can tell a finished game from one left part way through.
                            playScreen.EndPlaythrough(mathGame, playScreen.networkGameStats.isActive);
                            playScreen.statsTime = 0;
                        }
                    }

                    debugFrame++;
                }

                // titlescreen loop
                if (networkState == NetworkState.Titlescreen)
                {
                    // The host's StartGame moves the session to Playing, and every machine makes
                    // the same switch here. This block follows the Play block rather than an else,
                    // so the new state is first run on the next frame.
                    if (networkSession != null && networkSession.SessionState == NetworkSessionState.Playing)
                    {
                        networkState = NetworkState.Play;
                        playScreen.StartPlaythrough(mathGame, networkDifficulty);

                        // Arms the frame countdown that rebuilds the stats objects in the Play
                        // loop.
                        begin = true; delay = 0;
                    }

                    if (networkSession != null)
                    {
                        // If we've already joined or created a session then we're in the pre-game lobby state.
                        if (networkSession.SessionState == NetworkSessionState.Lobby)
                            HandleLobbyInput(mathGame);
                    }
                    else
                    {
                        // If we're not in a network session, update the menu screen that will let
                        // us create or join one.
                        if (availableSessions != null)
                            HandleAvailableSessionsInput(mathGame);
                        else
                            HandleTitleScreenInput(mathGame);
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, MathGame mathGame)
        {
            // execute draw network loop proper, no titlescreen nonsense
            if (networkState == NetworkState.Play)
            {
                // Each gamer's Tag holds the Player set by GamerJoinedEventHandler and
                // HandleLobbyInput; its ID picks the slot in playScreen.players to draw.
                spriteBatch.Draw(mathGame.GameScreen, new Vector2(0, 0), Color.White);
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    Player netinfo = gamer.Tag as Player;
		    playScreen.players[netinfo.ID].Draw(spriteBatch, mathGame);
                }
                playScreen.NetworkDraw(spriteBatch, mathGame);
            }

            if (networkState == NetworkState.Titlescreen)
            {
                if (networkSession != null)
                {
                    if (networkSession.SessionState == NetworkSessionState.Lobby)
                        DrawLobby(spriteBatch, mathGame);
                }
                else
                {
                    // If we're neither hosting nor in a session, we have not joined
                    // a session, so we need to display the available sessions menu.
                    if (availableSessions != null)
                        DrawAvailableSessions(spriteBatch, mathGame);

                    // Otherwise we need to be at the title menu level, so display that.
                    else
                        DrawTitleScreen(spriteBatch, mathGame);
                }
            }
        }

        private void SyncStopped()
        {
            // Called back by the sync manager once its stop has completed; Update then moves on to
            // the menus or the game.
            ScoreSyncStopped = true;
        }

        #region network management stuff
        /// <summary>
        /// Order matters. Local input is read and sent first, then the host simulates and writes
        /// its packet. networkSession.Update then sends and receives data and raises session
        /// events. Only after that are received packets read.
        /// </summary>
        private void UpdateNetworkSession(MathGame mathGame, GameTime gameTime)
        {
            // Update our locally controlled gamers.
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                UpdateLocalGamer(gamer, mathGame);
            }

            // The host runs the game and sends its state to the clients.
            if (networkSession.IsHost)
            {
                // Only the host simulates; clients get results from ClientReadGameStateFromServer.
                UpdateServer(gameTime, mathGame);
            }
            networkSession.Update();
            // networkSession.Update can raise SessionEnded, whose handler disposes and nulls the
            // session, so it must be checked before reading data.
            if (networkSession == null)
            {
                return;
            }
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    // The host reads the choices clients sent; each client reads the full game
                    // state the host sent.
                    if (gamer.IsHost)
                    {
                        ServerReadInputFromClients(gamer);
                    }
                    else
                    {
                        ClientReadGameStateFromServer(gamer);
                    }
                }
            }
        }

        /// <summary>
        /// Fills in the slot for this gamer's Player.ID from that gamer's own pad. On a client, the
        /// choice is also sent to the host as the gamer Id (a byte) and the choice (an int), the
        /// same order ServerReadInputFromClients reads.
        /// </summary>
        private void UpdateLocalGamer(LocalNetworkGamer gamer, MathGame mathGame)
        {
            // Look up the player associated with this gamer.
            Player player = gamer.Tag as Player;

            // Read the latest controller state, and store it in the Player object.
            // Clients send their inputs to the server, which updates the
            // actual game simulation.

            ReadPlayerInputs(ref playScreen.players[player.ID], gamer.SignedInGamer.PlayerIndex, mathGame);
            // The host needs no message, because it reads its own slot straight from playScreen.
            if (!networkSession.IsHost)
            {
                packetWriter.Write(gamer.Id);
                packetWriter.Write(playScreen.players[player.ID].Choice);
                gamer.SendData(packetWriter, SendDataOptions.InOrder, networkSession.Host);
            }
        }

        /// <summary>
        /// Runs one host simulation step and writes one packet for all clients. Each gamer's block
        /// starts with a false flag; a single global block starting with true follows. Clients loop
        /// over the packet, switching on that flag, so every Write here must match a Read of the
        /// same type in ClientReadGameStateFromServer.
        /// </summary>
        private void UpdateServer(GameTime gameTime, MathGame mathGame)
        {
            // Sets playersCount from the session's gamer count, so the stats loops below and on
            // the clients cover exactly the gamers present.
            playScreen.playersCount = networkSession.AllGamers.Count;

            playScreen.Update(mathGame, gameTime, true );

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                // Write the latest player state into a network packet.
                Player player = gamer.Tag as Player;

                // The tag only supplies the ID; the live state is read from the PlayScreen slot,
                // which the simulation has just updated.
                player = playScreen.players[player.ID];
                
                // false marks a per-player block.
                packetWriter.Write(false);

                // Write the player ID
                packetWriter.Write(gamer.Id);
                
                // Clients read Multiplier with ReadDouble, so this write must use the double
                // overload.
                packetWriter.Write(player.Score);
                packetWriter.Write(player.Multiplier);
                packetWriter.Write(player.Chain);
                packetWriter.Write(player.hasAnswered);
                packetWriter.Write(player.AnswerTab.isDisplayed);
                // The rectangle is sent only when the flag is true, and the reader checks the same
                // flag before reading it. That keeps both sides aligned without sending unused
                // bytes.
                if (player.AnswerTab.isDisplayed == true)
                {
                    Write(packetWriter, player.AnswerTab.DrawLocation);
                }
                // Marker presence is sent as a flag; a false flag makes clients set their Marker
                // to null.
                packetWriter.Write(player.Marker != null);
                if (player.Marker != null)
                {
                    Write(packetWriter, player.Marker.Location);
                }
            }

            // true marks the global block that ends the packet.
            packetWriter.Write(true);
            packetWriter.Write(playScreen.roundStats.isActive);
            packetWriter.Write(playScreen.networkGameStats.isActive);
            packetWriter.Write(playScreen.playersCount);
            packetWriter.Write(playScreen.question);
            packetWriter.Write(playScreen.questionTime);
            packetWriter.Write(playScreen.questionLength);
            packetWriter.Write(playScreen.levelNumber);
            packetWriter.Write(playScreen.questionNumber);
            packetWriter.Write(playScreen.SquareRootPosition);
            packetWriter.Write(playScreen.questionInfo);
            packetWriter.Write(playScreen.questionInfoLocation);
            packetWriter.Write(playScreen.isCorrectAnswerDisplayed);
            packetWriter.Write(playScreen.correctChoice);
            packetWriter.Write(playScreen.areAnswersDisplayed);

            // Always exactly four answer strings, one per answer button, read by a fixed loop of
            // four on the client.
            for (int i = 0; i < 4; i++ )
            {
            packetWriter.Write(playScreen.answers[i]);
            }

            // Stats are written per slot, and only for the tables whose isActive flag was sent
            // above; the client checks the flags it just read in the same order.
            for (int i = 0; i < playScreen.playersCount; i++)
            {
                if (playScreen.roundStats.isActive == true)
                {
                    packetWriter.Write(playScreen.roundStats.Stats[i].QuestionsAnswered);
                    packetWriter.Write(playScreen.roundStats.Stats[i].QuestionsCorrect);
                    packetWriter.Write(playScreen.roundStats.Stats[i].AverageAnswerTime);
                    packetWriter.Write(playScreen.roundStats.Stats[i].TotalScore);
                    packetWriter.Write(playScreen.roundStats.playerTags[i]);
                }

                if (playScreen.networkGameStats.isActive == true)
                {
                    packetWriter.Write(playScreen.networkGameStats.Stats[i].QuestionsAnswered);
                    packetWriter.Write(playScreen.networkGameStats.Stats[i].QuestionsCorrect);
                    packetWriter.Write(playScreen.networkGameStats.Stats[i].AverageAnswerTime);
                    packetWriter.Write(playScreen.networkGameStats.Stats[i].TotalScore);
                    packetWriter.Write(playScreen.networkGameStats.playerTags[i]);
                }
            }

            // Send the combined data for all players to every client.
            LocalNetworkGamer host = (LocalNetworkGamer)networkSession.Host;
            // Sending with no recipient goes to every gamer in the session, so all clients get the
            // same packet.
            host.SendData(packetWriter, SendDataOptions.InOrder);
        }

        /// <summary>
        /// Writes a rectangle as four ints in X, Y, Width, Height order, the order Read expects.
        /// </summary>
        private void Write(PacketWriter packetWriter, Rectangle rectangle)
        {
            packetWriter.Write(rectangle.X);
            packetWriter.Write(rectangle.Y);
            packetWriter.Write(rectangle.Width);
            packetWriter.Write(rectangle.Height);
        }

        /// <summary>
        /// Reads the four ints written by Write back into the caller's rectangle, in the same
        /// order.
        /// </summary>
        private void Read(PacketReader packetReader, ref Rectangle rectangle)
        {
            rectangle.X = packetReader.ReadInt32();
            rectangle.Y = packetReader.ReadInt32();
            rectangle.Width = packetReader.ReadInt32();
            rectangle.Height = packetReader.ReadInt32();
        }

        /// <summary>
        /// Reads every packet received this frame. Packets from the host's own local gamers are
        /// skipped, because their choices are already in playScreen.
        /// </summary>
        private void ServerReadInputFromClients(LocalNetworkGamer gamer)
        {
            // Keep reading updates while data is available.
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;

                // Read a packet received over the network.
                gamer.ReceiveData(packetReader, out sender);

                if (!sender.IsLocal)
                {
                    // The first byte is the sending gamer's Id, as written in UpdateLocalGamer.
                    byte clientPlayer = packetReader.ReadByte();
                    NetworkGamer client = networkSession.FindGamerById(clientPlayer);
                    // The gamer may have left since the packet was sent; the packet is then
                    // dropped.
                    if (client == null)
                    {
                        continue;
                    }
                    Player player = client.Tag as Player;

                    player.Choice = packetReader.ReadInt32();

                    // The choice is stored in the PlayScreen slot, which the next UpdateServer
                    // call simulates with.
                    playScreen.players[player.ID].Choice = player.Choice;
                    client.Tag = player;
                }

            }
        }

        /// <summary>
        /// Reads the host's packets. Each packet holds one or more blocks, each starting with a
        /// bool: false for a player block, true for the global block.
        /// </summary>
        private void ClientReadGameStateFromServer(LocalNetworkGamer gamer)
        {
            // Keep reading updates while data is available.
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(packetReader, out sender);

                // Keeps reading blocks until the packet is used up, since one packet holds every
                // player block plus the global block.
                while (packetReader.Position < packetReader.Length)
                {
                    bool globalOrPlayer = packetReader.ReadBoolean();

                    if (globalOrPlayer == false)
                    {
                        // Look up the player and update their state.
                        byte clientPlayer = packetReader.ReadByte();
                        int score = packetReader.ReadInt32();
                        double multiplier = packetReader.ReadDouble();
                        int chain = packetReader.ReadInt32();
                        bool hasAnswered = packetReader.ReadBoolean();
                        bool isAnswerTabDisplayed = packetReader.ReadBoolean();
                        Rectangle rectangle = new Rectangle();
                        if (isAnswerTabDisplayed == true)
                        {
                            Read(packetReader, ref rectangle);
                        }
                        bool isMarkerDisplayed = packetReader.ReadBoolean();
                        Rectangle rectangle2 = new Rectangle();
                        if (isMarkerDisplayed == true)
                        {
                            Read(packetReader, ref rectangle2);
                        }

                        NetworkGamer client = networkSession.FindGamerById(clientPlayer);
                        if (client != null)
                        {
                            Player player = client.Tag as Player;
                            playScreen.players[player.ID].Score = score;
                            playScreen.players[player.ID].Multiplier = multiplier;
                            playScreen.players[player.ID].Chain = chain;
                            playScreen.players[player.ID].hasAnswered = hasAnswered;
                            playScreen.players[player.ID].AnswerTab.isDisplayed = isAnswerTabDisplayed;

                            // A displayed tab gets the received rectangle, and the tab is created
                            // first if the slot has none. When the flag is false, the tab keeps
                            // its last location.
                            if (isAnswerTabDisplayed == true)
                            {
                                if (playScreen.players[player.ID].AnswerTab != null)
                                {
                                    playScreen.players[player.ID].AnswerTab.DrawLocation = rectangle;
                                }
                                else
                                {
                                    playScreen.players[player.ID].AnswerTab = new AnswerTab(player.ID);
                                    playScreen.players[player.ID].AnswerTab.DrawLocation = rectangle;
                                }
                            }

                            // Unlike the answer tab, a missing marker is mirrored by setting
                            // Marker to null.
                            if (isMarkerDisplayed == true)
                            {
                                if (playScreen.players[player.ID].Marker != null)
                                {
                                    playScreen.players[player.ID].Marker.Location = rectangle2;
                                }
                                else
                                {
                                    playScreen.players[player.ID].Marker = new Marker(player.ID, playScreen);
                                    playScreen.players[player.ID].Marker.Location = rectangle2;
                                }
                            }
                            else
                            {
                                playScreen.players[player.ID].Marker = null;
                            }

                            // Keeps the gamer's Tag pointing at the same Player object as the
                            // slot.
                            client.Tag = playScreen.players[player.ID];
                        }
                    }
                    else
                    {
                        playScreen.roundStats.isActive = packetReader.ReadBoolean();
                        playScreen.networkGameStats.isActive = packetReader.ReadBoolean();
                        // The stats loop below uses this just-read count, so it reads exactly as
                        // many stat rows as the host wrote.
                        playScreen.playersCount = packetReader.ReadInt32();
                        playScreen.question = packetReader.ReadString();
                        playScreen.questionTime = packetReader.ReadDouble();
                        playScreen.questionLength = packetReader.ReadDouble();
                        playScreen.levelNumber = packetReader.ReadInt32();
                        playScreen.questionNumber = packetReader.ReadInt32();
                        playScreen.SquareRootPosition = packetReader.ReadVector2();
                        playScreen.questionInfo = packetReader.ReadString();
                        playScreen.questionInfoLocation = packetReader.ReadVector2();
                        playScreen.isCorrectAnswerDisplayed = packetReader.ReadBoolean();
                        playScreen.correctChoice = packetReader.ReadInt32();
                        playScreen.areAnswersDisplayed = packetReader.ReadBoolean();

                        for (int i = 0; i < 4; i++)
                        {
                            playScreen.answers[i] = packetReader.ReadString();
                        }

                        for (int i = 0; i < playScreen.playersCount; i++)
                        {
                            if (playScreen.roundStats.isActive == true)
                            {
                                playScreen.roundStats.Stats[i].QuestionsAnswered = packetReader.ReadInt32();
                                playScreen.roundStats.Stats[i].QuestionsCorrect = packetReader.ReadInt32();
                                playScreen.roundStats.Stats[i].AverageAnswerTime = packetReader.ReadDouble();
                                playScreen.roundStats.Stats[i].TotalScore = packetReader.ReadInt32();
                                playScreen.roundStats.playerTags[i] = packetReader.ReadString();
                            }

                            if (playScreen.networkGameStats.isActive == true)
                            {
                                playScreen.networkGameStats.Stats[i].QuestionsAnswered = packetReader.ReadInt32();
                                playScreen.networkGameStats.Stats[i].QuestionsCorrect = packetReader.ReadInt32();
                                playScreen.networkGameStats.Stats[i].AverageAnswerTime = packetReader.ReadDouble();
                                playScreen.networkGameStats.Stats[i].TotalScore = packetReader.ReadInt32();
                                playScreen.networkGameStats.playerTags[i] = packetReader.ReadString();
                            }
                        }

                        // The timer bar is refreshed from the question time and length just
                        // received.
                        playScreen.timerBar.Update(playScreen);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the face buttons to answer slots: X is 0, A is 1, Y is 2 and B is 3. If several are
        /// held, the last one checked wins, so B beats Y, which beats A, which beats X. The choice
        /// is 4, outside the four answer slots, when no button is held or the player has already
        /// answered.
        /// </summary>
        private void ReadPlayerInputs(ref Player player, PlayerIndex playerIndex, MathGame mathGame)
        {
            // Reads the pad of the signed-in gamer behind this network gamer rather than
            // mathGame.CurrentPad, so each local gamer uses their own controller.
            GamePadState gamepadState = GamePad.GetState(playerIndex);
            int choice = 4;
            if (player.hasAnswered == false)
            {
                choice = 4;

                if (gamepadState.Buttons.X == ButtonState.Pressed)
                {
                    choice = 0;
                    mathGame.soundBank.PlayCue("AnswerNoise");
                }

                if (gamepadState.Buttons.A == ButtonState.Pressed)
                {
                    choice = 1;
                    mathGame.soundBank.PlayCue("AnswerNoise");
                }

                if (gamepadState.Buttons.Y == ButtonState.Pressed)
                {
                    choice = 2;
                    mathGame.soundBank.PlayCue("AnswerNoise");
                }

                if (gamepadState.Buttons.B == ButtonState.Pressed)
                {
                    choice = 3;
                    mathGame.soundBank.PlayCue("AnswerNoise");
                }
            }
            player.Choice = choice;
        }

        private void CreateSession()
        {
            // Starts creating a PlayerMatch session with up to 3 local gamers, 4 gamers in all, no
            // private slots and no session properties. The call returns at once, and SessionMade
            // finishes the work when creation completes.
            NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch, 3, 4, 0, null, SessionMade, null);
        }

        void SessionMade(IAsyncResult result)
        {
            // EndCreate gives the new session; the events must be hooked before its first Update
            // so that gamer tags get set.
            networkSession = NetworkSession.EndCreate(result);
            // Allows host migration and disallows joining a game in progress, so new gamers can
            // only come in while the session is in the lobby.
            networkSession.AllowHostMigration = true;
            networkSession.AllowJoinInProgress = false;
            HookSessionEvents();
        }

        private void HookSessionEvents()
        {
            networkSession.GamerJoined += GamerJoinedEventHandler;
            networkSession.SessionEnded += SessionEndedEventHandler;
        }

        private void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            // A gamer's first slot is its position in AllGamers; HandleLobbyInput later gives the
            // host 0 and renumbers the rest.
            int playerNum = networkSession.AllGamers.IndexOf(e.Gamer);

            // Every gamer's Tag holds a Player, which Draw, the update methods and the lobby code
            // all read.
            e.Gamer.Tag = new Player(playerNum, e.Gamer);
        }

        private void SessionEndedEventHandler(object sender, NetworkSessionEndedEventArgs e)
        {
            // After this the session is null and the state is Titlescreen, so the next frame shows
            // the title menu. UpdateNetworkSession checks for this null after its
            // networkSession.Update call.
            networkSession.Dispose();
            networkSession = null;
            networkState = NetworkState.Titlescreen;
        }
        #endregion

        private void DrawTitleScreen(SpriteBatch spriteBatch, MathGame mathGame)
        {
            spriteBatch.Draw(mathGame.NetworkScreen, Vector2.Zero, Color.White);

            String menuString = "";

            // Without a signed-in profile no session can be made, so the menu text tells the
            // player how to sign in instead.
            if (Gamer.SignedInGamers.Count == 0)
            {
                menuString = "No profile signed in!  \nPress the Home key on the keyboard or \nthe Xbox Guide Button on the controller to sign in.";
            }
            else
            {
                menuString += "Create a new session\n\n\nSearch for sessions\n\n\nBack to quit\n\n";
            }

            // The text is drawn twice, one pixel apart, in silver and then black, which gives it a
            // raised edge.
            spriteBatch.DrawString(mathGame.Pericles, menuString, new Vector2(447 - 1, 265), Color.Silver);
            spriteBatch.DrawString(mathGame.Pericles, menuString, new Vector2(447 - 2, 265 - 1), Color.Black);
        }

        /// <summary>
        /// Y creates a session, X searches for sessions and Back returns to the main menu; only the
        /// first of these acted on in a frame runs, because of the early returns.
        /// </summary>
        protected void HandleTitleScreenInput(MathGame mathGame)
        {
            // Check for menu selection changes.
            if (mathGame.CurrentPad.Buttons.Y == ButtonState.Released &&
                mathGame.OldPad.Buttons.Y == ButtonState.Pressed)
            {
                // Create a new session?
                begin = false;
                mathGame.soundBank.PlayCue("MenuPressButton");
                // A fresh PlayScreen with four empty slots, so that no state from an earlier game
                // carries over.
                playScreen = new PlayScreen();
                playScreen.players = new Player[4];
                CreateSession();
                return;
            }
            if (mathGame.CurrentPad.Buttons.X == ButtonState.Released &&
                mathGame.OldPad.Buttons.X == ButtonState.Pressed)
            {
                // Search for sessions?
                mathGame.soundBank.PlayCue("MenuPressButton");
                // Find blocks until the search finishes; a non-null result switches Update and
                // Draw to the search results list, even when it holds no sessions.
                availableSessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, 3, null);

                selectedSessionIndex = 0;
                return;
            }

            if (mathGame.CurrentPad.Buttons.Back == ButtonState.Released)
            {
                if (mathGame.OldPad.Buttons.Back == ButtonState.Pressed)
                {
                    mathGame.gameState = GameState.Menu;
                    // Restarts the score sync, which Update stopped on entry, using the first
                    // player of the main game's PlayScreen.
                    mathGame.mSyncManager.start((SignedInGamer)mathGame.playScreen.players[0].Gamer, mathGame.mScores);
                    ScoreSyncStopped = true;
                    if (networkSession != null)
                    {
                        foreach (NetworkGamer player in networkSession.AllGamers)
                        {
                            player.Tag = null;
                        }
                        networkSession.Dispose();
                    }
                    // Replacing the networker discards all lobby state, so the next visit starts
                    // from the constructor again.
                    mathGame.networker = new Networking();
                }
            }
        }

        private void DrawLobby(SpriteBatch spriteBatch, MathGame mathGame)
        {
            // Rows are laid out from this y. The gamer list starts two lines below the
            // instructions, but never above 382. Each gamer then adds LineSpacing + 22 pixels.
            float y = 241;

            spriteBatch.Draw(mathGame.NetworkScreenLobby, Vector2.Zero, Color.White);

            string text = "RB = Ready, LB = Difficulty, B = Leave";
            spriteBatch.DrawString(mathGame.Pericles, text, new Vector2(481 - 160, y + 1), Color.Black);
            spriteBatch.DrawString(mathGame.Pericles, text, new Vector2(481 - 161, y), Color.WhiteSmoke);
            // Shows the current difficulty name, which is networkDifficulty 1 to 3 indexing
            // difficulties.
            spriteBatch.DrawString(mathGame.Pericles, difficulties[networkDifficulty], new Vector2(560, 324), Color.Cyan);

            y += mathGame.Pericles.LineSpacing * 2;

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                string gamerInfo = gamer.Gamertag;
                Player player = gamer.Tag as Player;
                if (player == null)
                {
                    player = (Player)gamer.Tag;
                    if (player != null)
                    {
                        if (player.Name == null)
                        {
                            player.Name = gamerInfo;
                        }
                    }
                }
                if (player != null)
                {
                    // Player names are taken from the gamertag the first time the lobby draws
                    // them.
                    if (player.Name == null)
                    {
                        player.Name = gamerInfo;
                    }
                }

                if (gamer.IsReady)
                {
                    gamerInfo += "       - ready!";
                }
                if (y < 382)
                {
                    y = 382;
                }
                spriteBatch.DrawString(mathGame.Pericles, gamerInfo, new Vector2(400, y), Color.Black);

                y += mathGame.Pericles.LineSpacing + 22;
            }
        }

        /// <summary>
        /// Runs the lobby each frame. It reassigns player slots, then handles RB (ready up), LB
        /// (cycle difficulty) and B (leave). On the host it starts the game once everyone is ready,
        /// and it pumps the session with networkSession.Update.
        /// </summary>
        protected void HandleLobbyInput(MathGame mathGame)
        {
            nextPlayerID = 1;

            bool playerReady = false;

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                if (gamer.IsReady)
                {
                    playerReady = true;
                }
            }

            // Slots are only reassigned while nobody is ready, so they stay fixed once anyone
            // readies up. For example, with a host and two clients, the host gets 0 and the
            // clients get 1 and 2 in AllGamers order.
            if (playerReady == false && networkSession.IsEveryoneReady == false && networkSession.SessionState == NetworkSessionState.Lobby)
            {
                // assign player slots, the host always takes slot 0
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    Player playerInfo = gamer.Tag as Player;

                    if (playerInfo != null)
                    {
                        if (gamer.IsHost)
                        {
                            if (gamer.IsLocal)
                            {
                                // For a local host, the main game's Player object for that slot is
                                // used in place of the tag's object.
                                playerInfo = mathGame.playScreen.players[playerInfo.ID];
                            }
                            playerInfo.ID = 0;
                            // Initialise is called with the same ID the Player now holds.
                            playerInfo.Initialise(0);
                        }
                        else
                        {
                            playerInfo.ID = nextPlayerID;

                            playerInfo.Initialise(nextPlayerID);
                            nextPlayerID++;
                        }

                        gamer.Tag = playerInfo;
                    }

                    if (playerInfo == null)
                    {
                        playerInfo = (Player)gamer.Tag;
                    }

                    if (gamer.Tag != null && playerInfo.Initialised != true)
                    {
                        playerInfo.Initialise(playerInfo.ID);
                        gamer.Tag = playScreen.players[playerInfo.ID];
                    }

                    if (playerInfo != null)
                    {
                        // Makes playScreen.players[ID] the Player object for that gamer, which
                        // Draw and UpdateLocalGamer then index by ID.
                        playScreen.players[playerInfo.ID] = playerInfo;
                    }
                }
            }

            if (mathGame.CurrentPad.Buttons.RightShoulder == ButtonState.Released &&
                mathGame.OldPad.Buttons.RightShoulder == ButtonState.Pressed)
            {
                // Ready up
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    // Only local gamers can be marked ready from this machine; remote gamers ready
                    // up on their own consoles.
                    gamer.IsReady = true;
                }
            }

            if (mathGame.CurrentPad.Buttons.LeftShoulder == ButtonState.Released &&
                mathGame.OldPad.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                // Cycles 1, 2, 3 and back to 1, matching the filled entries of difficulties. Each
                // machine keeps its own value and passes it to its own StartPlaythrough.
                networkDifficulty++;
                if (networkDifficulty == 4)
                {
                    networkDifficulty = 1;
                }
            }

            // Only the host can start the game; the session then enters Playing, which the
            // Titlescreen loop on every machine detects.
            if (networkSession.IsHost && networkSession.IsEveryoneReady)
            {
                networkSession.StartGame();
            }

            // Sends and receives lobby traffic, such as ready flags and gamers joining, and raises
            // the session events.
            networkSession.Update();
            // Pressing B destroys the network session and returns to the titlescreen.
            if (mathGame.CurrentPad.Buttons.B == ButtonState.Released &&
                mathGame.OldPad.Buttons.B == ButtonState.Pressed)
            {
                networkSession.Dispose();
                networkSession = null;
                // With both the session and the search results cleared, the next frame shows the
                // title menu.
                availableSessions = null;
            }
        }

        private void DrawAvailableSessions(SpriteBatch spriteBatch, MathGame mathGame)
        {
            // Draws the help text, then the host gamertag of each found session one line apart,
            // starting no higher than y 348 and with the selected entry in yellow.
            float y = 241;

            spriteBatch.Draw(mathGame.NetworkScreenSearch, Vector2.Zero, Color.White);

            string text = "A = Join,   B = Back";
            spriteBatch.DrawString(mathGame.Pericles, text, new Vector2(459 - 1, y + 1), Color.Black);
            spriteBatch.DrawString(mathGame.Pericles, text, new Vector2(459 - 2, y      ), Color.White);
            {
                y += mathGame.Pericles.LineSpacing * 2;
            }

            if (y < 348)
            {
                y = 348;
            }

            // Show all the available sessions from the search.
            for (int i = 0; i < availableSessions.Count; i++)
            {
                Color color = Color.Black;

                if (i == selectedSessionIndex)
                    color = Color.Yellow;

                spriteBatch.DrawString(mathGame.Pericles, availableSessions[i].HostGamertag, new Vector2(409, y), color);

                y += mathGame.Pericles.LineSpacing;
            }
        }
        /// <summary>
        /// Handles the search results: A joins the selected session, the left stick moves the
        /// selection, and B returns to the title menu. The early returns mean only one action runs
        /// per frame.
        /// </summary>
        protected void HandleAvailableSessionsInput(MathGame mathGame)
        {
            if (mathGame.CurrentPad.Buttons.A == ButtonState.Released &&
                mathGame.OldPad.Buttons.A == ButtonState.Pressed)
            {
                // Join an existing session?
                mathGame.soundBank.PlayCue("MenuPressButton");
                // With an empty list, A does nothing but play the sound, and the list stays open.
                if (availableSessions.Count > 0)
                {
                    begin = false;
                    // A fresh PlayScreen is made before joining, as when creating a session.
                    playScreen = new PlayScreen();
                    playScreen.players = new Player[4];

                    try
                    {
                        networkSession = NetworkSession.Join(availableSessions[selectedSessionIndex]);
                        HookSessionEvents();
                    }
                    // the session filled up or closed since the search: back to the title menu
                    catch (NetworkSessionJoinException)
                    {
                    }

                    // The results are disposed whether or not the join worked. After a failed
                    // join, networkSession stays null, so the title menu shows again.
                    availableSessions.Dispose();
                    availableSessions = null;
                }
                return;
            }

            // Moves the selection up once when the stick crosses 0.1 upward, so holding the stick
            // does not scroll every frame.
            if ((mathGame.CurrentPad.ThumbSticks.Left.Y > 0.1f) &&
                (mathGame.OldPad.ThumbSticks.Left.Y <= 0.1f))
            {
                // Move up in the list of sessions?
                if (selectedSessionIndex > 0)
                {
                    mathGame.soundBank.PlayCue("MenuScrolling");
                    selectedSessionIndex--;
                }
                return;
            }

            if ((mathGame.CurrentPad.ThumbSticks.Left.Y < -0.1f) &&
                (mathGame.OldPad.ThumbSticks.Left.Y >= -0.1f))
            {
                // Move down in the list of sessions?
                if (selectedSessionIndex < availableSessions.Count - 1)
                {
                    mathGame.soundBank.PlayCue("MenuScrolling");
                    selectedSessionIndex++;
                }
                return;
            }

            // Back to the title menu?
            if (mathGame.CurrentPad.Buttons.B == ButtonState.Released &&
                mathGame.OldPad.Buttons.B == ButtonState.Pressed)
            {
                // Clearing availableSessions returns Update and Draw to the title menu.
                availableSessions.Dispose();
                availableSessions = null;
            }

        }
    }
}
