// Stand-in for the spine-csharp runtime classes the game uses (Spine runtime not available here): named animations with durations, skins and a track queue.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Skin
    {
        public readonly string name;

        public Skin(string name)
        {
            this.name = name;
        }
    }

    public class Animation
    {
        // Lower case, as the game reads spine-csharp's internal field.
        public readonly string name;
        private readonly float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public float Duration { get { return duration; } }
    }

    public class SkeletonData
    {
        internal readonly List<Skin> skins = new List<Skin>();
        internal readonly List<Animation> animations = new List<Animation>();

        /// <summary>Null when there is no such skin.</summary>
        public Skin FindSkin(string skinName)
        {
            return skins.Find(s => s.name == skinName);
        }

        public Animation FindAnimation(string animationName)
        {
            return animations.Find(a => a.name == animationName);
        }
    }

    /// <summary>Keeps the skin only; nothing draws.</summary>
    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }
        public Skin Skin { get; private set; }

        /// <summary>Null removes the skin.</summary>
        public void SetSkin(Skin newSkin)
        {
            Skin = newSkin;
        }

        public void SetSlotsToSetupPose()
        {
        }
    }

    public class TrackEntry
    {
        // Lower case, as the game reads spine-csharp's internal field.
        public Animation animation;
        internal bool loop;
        internal float time, delay;
        internal int completions;
        internal TrackEntry next;
    }

    /// <summary>
    /// Per track: the current entry and a queue behind it. Update moves the current entry's time on,
    /// fires Complete each time it reaches the end of its animation (at every loop for a looping
    /// entry), and starts the next queued entry once its delay has passed.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        /// <summary>Replaces the current entry and clears the queue.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            return tracks[trackIndex] = new TrackEntry { animation = animation, loop = loop };
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Find(animationName), loop);
        }

        /// <summary>
        /// Queues an entry. A delay of 0 or less counts from the end of the entry before it (its
        /// first loop if it loops); a positive delay counts from its start.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, Find(animationName), loop);
            while (last.next != null) last = last.next;
            last.next = new TrackEntry { animation = Find(animationName), loop = loop };
            last.next.delay = delay <= 0f ? last.animation.Duration + delay : delay;
            return last.next;
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                if (tracks[i] != null) UpdateTrack(i, delta);
            }
        }

        private void UpdateTrack(int index, float delta)
        {
            TrackEntry e = tracks[index];
            e.time += delta;
            while (true)
            {
                float d = e.animation.Duration;
                while (e.completions == 0 ? e.time >= d : e.loop && d > 0f && e.time >= d * (e.completions + 1))
                {
                    e.completions++;
                    if (Complete != null) Complete(e);
                    // A handler that set another animation ends this update of the track.
                    if (tracks[index] != e) return;
                }
                TrackEntry next = e.next;
                if (next == null || e.time < next.delay) return;
                next.time = Math.Min(e.time - next.delay, delta);
                tracks[index] = e = next;
            }
        }

        private Animation Find(string animationName)
        {
            Animation a = data.FindAnimation(animationName);
            if (a == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            return a;
        }
    }
}
