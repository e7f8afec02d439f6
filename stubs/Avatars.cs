// Stand-in for the Xbox 360 avatar system (Microsoft.Xna.Framework.GamerServices avatars):
// there is no avatar renderer off the console, so every gamer gets a valid description,
// animations only keep their time, and AvatarRenderer.Draw draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarAnimationPreset
    {
        Stand1,
        Celebrate,
        Clap,
        FemaleConfused,
        FemaleLaugh,
        FemaleYawn,
        MaleSurprised,
        MaleIdleShiftWeight
    }

    public struct AvatarExpression
    {
    }

    public class AvatarDescription
    {
        public bool IsValid { get { return true; } }

        /// <summary>
        /// The callback runs on the calling thread before this returns, whereas the real XNA call
        /// completes later.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object asyncState)
        {
            AvatarResult result = new AvatarResult(asyncState);
            if (callback != null)
                callback(result);
            return result;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return new AvatarDescription();
        }

        class AvatarResult : IAsyncResult
        {
            public AvatarResult(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public System.Threading.WaitHandle AsyncWaitHandle { get { return null; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public class AvatarAnimation
    {
        static readonly ReadOnlyCollection<Matrix> bones = new ReadOnlyCollection<Matrix>(new Matrix[0]);

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            Preset = preset;
        }

        public AvatarAnimationPreset Preset { get; private set; }
        public TimeSpan CurrentPosition { get; private set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return bones; } }
        public AvatarExpression Expression { get { return new AvatarExpression(); } }

        /// <summary>
        /// The loop flag is ignored and the position grows past the animation's length, whereas XNA
        /// wraps the position or stops it at the end.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition += elapsedAnimationTime;
        }
    }

    public class AvatarRenderer
    {
        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }
}
