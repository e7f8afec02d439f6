using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XboxMathGames.Tests
{
    /// <summary>
    /// The real game, run frame by frame, with SDL virtual controllers for its players
    /// and a save folder of its own.
    /// </summary>
    public class TestGame : MathGame
    {
        // SDL's button numbers
        public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LB = 9, RB = 10, Up = 11, Down = 12, Left = 13, Right = 14;

        /// <summary>
        /// SDL's shared library as Linux names it.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        /// <summary>
        /// One slot per PlayerIndex, filled by Boot in order, so a test may only use the first
        /// "controllers" players.
        /// </summary>
        readonly IntPtr[] pads = new IntPtr[4];
        TimeSpan total;
        public readonly string SaveFolder;

        public TestGame(string saveFolder = null)
        {
            // A fresh folder for every game unless one is given, so no saves carry over from an
            // earlier test.
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "xboxmath-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XBOXMATH_SAVES", SaveFolder);
        }

        /// <summary>Starts the game (Initialize, LoadContent, one Update and Draw) and plugs in controllers.</summary>
        public TestGame Boot(int controllers = 1)
        {
            // Initialize and LoadContent run in this first frame, before any controller exists.
            RunOneFrame();
            for (int i = 0; i < controllers; i++)
            {
                // Fifteen buttons cover SDL's numbers 0 to 14, the highest being Right.
                int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
                pads[i] = SDL_JoystickOpen(index);
            }
            // The plug-in events reach the game only when SDL's events are pumped, which Frames
            // does.
            Frames(2);
            return this;
        }

        /// <summary>Runs frames as Game.Run does: SDL's events (controllers plugged in), then a tick.</summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PumpEvents();
                RunOneFrame();
            }
        }

        void PumpEvents()
        {
            // MonoGame's platform and its SDL loop are private, so they are found by name and must
            // keep these names.
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
        }

        /// <summary>Runs one frame of the given length of game time.</summary>
        public void Advance(double milliseconds)
        {
            PumpEvents();
            TimeSpan elapsed = TimeSpan.FromMilliseconds(milliseconds);
            total += elapsed;
            // Game time here comes only from this clock, which counts only the frames Advance
            // runs.
            Update(new GameTime(total, elapsed));
            Draw(new GameTime(total, elapsed));
        }

        /// <summary>Lets the given game time pass, a quarter of a second a frame.</summary>
        public void Wait(double milliseconds)
        {
            // 600 ms, for example, runs frames of 250, 250 and 100 ms.
            for (; milliseconds > 0; milliseconds -= 250)
                Advance(Math.Min(250, milliseconds));
        }

        /// <summary>The controller buttons of the four answers, left to right.</summary>
        public static readonly int[] AnswerButtons = { X, A, Y, B };

        /// <summary>Once the answers show, each player in turn presses the button of their choice (-1: none).</summary>
        public void Answer(params int[] choices)
        {
            while (!playScreen.areAnswersDisplayed)
                Wait(250);
            for (int i = 0; i < choices.Length; i++)
            {
                if (choices[i] >= 0)
                {
                    // Player i answers on controller i, and choices 0 to 3 map to X, A, Y, B.
                    Hold(AnswerButtons[choices[i]], (PlayerIndex)i);
                    Advance(100);
                    Release(AnswerButtons[choices[i]], (PlayerIndex)i);
                }
            }
        }

        /// <summary>Lets the question run out and the next one (or the round stats) come.</summary>
        public void NextQuestion()
        {
            int question = playScreen.questionNumber;
            // The round stats also end the wait, since the question number may no longer change
            // after the last question.
            while (playScreen.questionNumber == question && !playScreen.gameStats.isActive)
                Wait(250);
        }

        public void Hold(int button, PlayerIndex player = PlayerIndex.One)
        {
            SDL_JoystickSetVirtualButton(pads[(int)player], button, 1);
            // Press therefore spans three frames: one held, two released.
            Frames(1);
        }

        public void Release(int button, PlayerIndex player = PlayerIndex.One)
        {
            SDL_JoystickSetVirtualButton(pads[(int)player], button, 0);
            Frames(2);
        }

        /// <summary>Presses and releases a button, as a player would.</summary>
        public void Press(int button, PlayerIndex player = PlayerIndex.One)
        {
            Hold(button, player);
            Release(button, player);
        }

        /// <summary>From the front screen to the main menu: Start, then the save device is chosen.</summary>
        public TestGame ToMenu()
        {
            Press(Start);
            Frames(2);
            return this;
        }

        /// <summary>A private field of the game's code, for what only the screen shows.</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Every game is to start in trial mode; tests run one at a time, so this reset cannot
            // reach a running game.
            Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = true;
            // MonoGame closes OpenAL with its game but keeps it marked as open: let the next game open it again
            FieldInfo audio = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            audio.SetValue(null, Enum.ToObject(audio.FieldType, 0));
        }
    }
}
