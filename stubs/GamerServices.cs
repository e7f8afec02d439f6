// Stand-in for Xbox LIVE Gamer Services (Microsoft.Xna.Framework.GamerServices), which
// MonoGame does not serve: local profiles only, no LIVE. The profiles are the gamertags
// of the XBOXMATH_PROFILES setting (a comma list); the first is signed in on controller One
// when the game starts. Trial mode stays on unless a test sets Guide.SimulateTrialMode = false.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(signedIn);

        public string Gamertag { get; protected set; }
        public object Tag { get; set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        internal static List<SignedInGamer> SignedInList
        {
            get { return signedIn; }
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> list) : base(list) { }
    }

    public class GamerPrivileges
    {
        /// <summary>
        /// This stub always returns true. On Xbox LIVE it follows the profile's privileges.
        /// </summary>
        public bool AllowOnlineSessions { get { return true; } }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        static readonly Queue<EventArgs> pending = new Queue<EventArgs>();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        /// <summary>
        /// This stub always returns true, though nothing connects to LIVE. In XNA it is false for
        /// local-only profiles.
        /// </summary>
        public bool IsSignedInToLive { get { return true; } }
        public GamerPrivileges Privileges { get; private set; }

        /// <summary>The profiles of this console, from the XBOXMATH_PROFILES setting.</summary>
        public static string[] Profiles
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("XBOXMATH_PROFILES");
                if (string.IsNullOrWhiteSpace(setting))
                    setting = "Player One,Player Two,Player Three,Player Four";
                return Array.ConvertAll(setting.Split(','), s => s.Trim());
            }
        }

        /// <summary>Signs the next profile that is not signed in onto the next free controller.</summary>
        internal static void SignInNext()
        {
            List<SignedInGamer> list = SignedInList;
            foreach (string gamertag in Profiles)
            {
                if (list.Exists(g => g.Gamertag == gamertag))
                    continue;
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                {
                    if (!list.Exists(g => g.PlayerIndex == index))
                    {
                        SignedInGamer gamer = new SignedInGamer(gamertag, index);
                        list.Add(gamer);
                        pending.Enqueue(new SignedInEventArgs(gamer));
                        return;
                    }
                }
                return;
            }
        }

        /// <summary>Signs the gamer on the given controller out, as a player would from the Guide.</summary>
        public static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInList.Find(g => g.PlayerIndex == playerIndex);
            if (gamer != null && SignedInList.Remove(gamer))
                pending.Enqueue(new SignedOutEventArgs(gamer));
        }

        /// <summary>A console starting: nobody signed in, no handlers, then the first profile signs in.</summary>
        internal static void Restart()
        {
            SignedIn = null;
            SignedOut = null;
            pending.Clear();
            Guide.FramesOpen = 0;
            SignedInList.Clear();
            SignInNext();
        }

        /// <summary>Raises the sign-in and sign-out events that are due.</summary>
        internal static void RaisePending()
        {
            while (pending.Count > 0)
            {
                EventArgs e = pending.Dequeue();
                if (e is SignedInEventArgs signedIn && SignedIn != null)
                    SignedIn(signedIn.Gamer, signedIn);
                else if (e is SignedOutEventArgs signedOut && SignedOut != null)
                    SignedOut(signedOut.Gamer, signedOut);
            }
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
            SignedInGamer.Restart();
        }

        public override void Update(GameTime gameTime)
        {
            if (Guide.IsVisible && --Guide.FramesOpen == 0)
                SignedInGamer.SignInNext();
            SignedInGamer.RaisePending();
            base.Update(gameTime);
        }
    }

    public static class Guide
    {
        static bool simulateTrialMode = true;

        /// <summary>No store here: the game is always the trial unless a test turns this off.</summary>
        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        public static bool IsTrialMode
        {
            get { return simulateTrialMode; }
        }

        /// <summary>Frames left until the open sign-in pane signs the next profile in and closes.</summary>
        internal static int FramesOpen;

        public static bool IsVisible
        {
            get { return FramesOpen > 0; }
        }

        /// <summary>Opens the sign-in pane, which picks the next profile a frame later; like the Guide, it throws while open.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            // paneCount and onlineOnly are ignored here. XNA's Guide shows that many sign-in panes
            // and can limit them to LIVE profiles.
            if (IsVisible)
                throw new GuideAlreadyVisibleException();
            FramesOpen = 2;
        }
    }

    public class GuideAlreadyVisibleException : Exception
    {
    }
}
