// Stand-in for the Spine animation runtime (Spine: AnimationState, TrackEntry, Skeleton) and its
// Unity renderer components (Spine.Unity: SkeletonAnimation, SkeletonGraphic and the inspector
// attributes). Nothing is drawn; tracks keep time like Spine's so the game can wait for animations.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    // One animation played on a track.
    public class TrackEntry
    {
        public string AnimationName;
        public bool Loop;
        // Seconds after the previous entry on the track started (its TrackTime) when this one starts.
        public float Delay;
        // Seconds this entry has played; keeps growing past the duration (loops restart the animation).
        public float TrackTime;
        public float AnimationDuration;

        // As in Spine: true once at least one full play of the animation has happened.
        public bool IsComplete => TrackTime >= AnimationDuration;
    }

    public class AnimationState
    {
        private readonly Func<string, float> durationOf;
        private readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, List<TrackEntry>> queued = new Dictionary<int, List<TrackEntry>>();

        public float TimeScale = 1f;

        public AnimationState(Func<string, float> durationOf)
        {
            this.durationOf = durationOf;
        }

        // Plays the animation now, replacing the track's current entry and dropping its queue.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = CreateEntry(animationName, loop);
            current[trackIndex] = entry;
            QueueOf(trackIndex).Clear();
            return entry;
        }

        // Queues the animation after the last entry on the track (starts now on an empty track).
        // delay > 0: seconds after the previous entry starts; delay <= 0: relative to the end of the
        // previous entry's animation (the end of its current loop when it is looping and playing).
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = CreateEntry(animationName, loop);
            List<TrackEntry> queue = QueueOf(trackIndex);
            TrackEntry last = queue.Count > 0 ? queue[queue.Count - 1] : GetCurrent(trackIndex);
            if (last == null)
            {
                current[trackIndex] = entry;
                return entry;
            }
            if (delay <= 0f)
            {
                delay += EndOf(last);
            }
            entry.Delay = delay;
            queue.Add(entry);
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            current.Remove(trackIndex);
            QueueOf(trackIndex).Clear();
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            current.TryGetValue(trackIndex, out TrackEntry entry);
            return entry;
        }

        // Advances every track; a queued entry takes over once its start time is reached and keeps
        // the time played past that point.
        public void Update(float delta)
        {
            float step = delta * TimeScale;
            foreach (int trackIndex in new List<int>(current.Keys))
            {
                TrackEntry entry = current[trackIndex];
                entry.TrackTime += step;
                List<TrackEntry> queue = QueueOf(trackIndex);
                while (queue.Count > 0 && entry.TrackTime >= queue[0].Delay)
                {
                    TrackEntry next = queue[0];
                    queue.RemoveAt(0);
                    next.TrackTime = entry.TrackTime - next.Delay;
                    entry = next;
                }
                current[trackIndex] = entry;
            }
        }

        private TrackEntry CreateEntry(string animationName, bool loop)
        {
            return new TrackEntry
            {
                AnimationName = animationName,
                Loop = loop,
                AnimationDuration = durationOf(animationName),
            };
        }

        // Time, measured from the entry's start, at which its animation (or current loop) ends.
        private static float EndOf(TrackEntry entry)
        {
            float duration = entry.AnimationDuration;
            if (duration <= 0f)
            {
                return entry.TrackTime;
            }
            if (entry.Loop)
            {
                return duration * (1 + (int)(entry.TrackTime / duration));
            }
            return Math.Max(duration, entry.TrackTime);
        }

        private List<TrackEntry> QueueOf(int trackIndex)
        {
            if (!queued.TryGetValue(trackIndex, out List<TrackEntry> queue))
            {
                queue = new List<TrackEntry>();
                queued[trackIndex] = queue;
            }
            return queue;
        }
    }

    public class Skeleton
    {
        public string SkinName;
        public float ScaleX = 1f;
        // How many times the slots were reset to the setup pose.
        public int SetupPoseResets;

        public void SetSkin(string skinName)
        {
            SkinName = skinName;
        }

        public void SetSlotsToSetupPose()
        {
            SetupPoseResets++;
        }
    }
}

namespace Spine.Unity
{
    // Marks a string field as a Spine animation name (inspector helper only).
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
    }

    // Marks a string field as a Spine skin name (inspector helper only).
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : Attribute
    {
    }

    // A skeleton in the scene, advancing its animation state every frame.
    public class SkeletonAnimation : MonoBehaviour
    {
        // Animation durations in seconds, set by the scene; other names are blank 1 s placeholders.
        public Dictionary<string, float> animationDurations = new Dictionary<string, float>();

        // Runtime state, not scene data: a clone made by Instantiate builds its own.
        [NonSerialized] private Spine.AnimationState animationState;
        [NonSerialized] private Spine.Skeleton skeleton;

        // Created on first access, so they exist before any Awake or Start runs.
        public Spine.AnimationState AnimationState
        {
            get
            {
                if (animationState == null)
                {
                    animationState = new Spine.AnimationState(DurationOf);
                }
                return animationState;
            }
        }

        public Spine.Skeleton Skeleton
        {
            get
            {
                if (skeleton == null)
                {
                    skeleton = new Spine.Skeleton();
                }
                return skeleton;
            }
        }

        private float DurationOf(string animationName)
        {
            if (animationName != null && animationDurations.TryGetValue(animationName, out float duration))
            {
                return duration;
            }
            return 1f;
        }

        private void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }

    // A skeleton drawn in the UI; the game only sets its playback speed.
    public class SkeletonGraphic : MonoBehaviour
    {
        public float timeScale = 1f;
    }
}
