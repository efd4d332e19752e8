// A small replacement for the custom avatar animation library, which no registry serves: the
// animation data that the content pipeline loads, and a player that poses each bone from its
// keyframes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }

    public class CustomAvatarAnimationData
    {
        public string Name;
        public TimeSpan Length;
        public List<Keyframe> Keyframes = new List<Keyframe>();
    }

    /// <summary>
    /// Plays keyframes in time order: each bone holds the transform of its latest keyframe at or
    /// before the current time. Looping wraps the time at Length and starts the keyframes again.
    /// </summary>
    public class CustomAvatarAnimationPlayer
    {
        readonly TimeSpan length;
        readonly List<Keyframe> keyframes;
        readonly Matrix[] boneTransforms = new Matrix[AvatarRenderer.BoneCount];
        TimeSpan currentTime;
        int nextKeyframe;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, IList<Keyframe> keyframes)
        {
            this.length = length;
            this.keyframes = new List<Keyframe>(keyframes);
            this.keyframes.Sort((a, b) => a.Time.CompareTo(b.Time));
            BoneTransforms = new ReadOnlyCollection<Matrix>(boneTransforms);
            Restart();
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }

        public void Update(TimeSpan elapsed, bool loop)
        {
            TimeSpan time = currentTime + elapsed;
            if (time >= length)
            {
                if (loop && length > TimeSpan.Zero)
                {
                    Restart();
                    time = TimeSpan.FromTicks(time.Ticks % length.Ticks);
                }
                else
                {
                    time = length;
                }
            }
            Advance(time);
        }

        void Restart()
        {
            Array.Fill(boneTransforms, Matrix.Identity);
            currentTime = TimeSpan.Zero;
            nextKeyframe = 0;
        }

        void Advance(TimeSpan time)
        {
            while (nextKeyframe < keyframes.Count && keyframes[nextKeyframe].Time <= time)
            {
                Keyframe keyframe = keyframes[nextKeyframe++];
                boneTransforms[keyframe.Bone] = keyframe.Transform;
            }
            currentTime = time;
        }
    }
}
