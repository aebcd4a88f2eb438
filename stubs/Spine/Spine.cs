// Stand-in for the Spine runtime (spine-csharp AnimationState and spine-unity SkeletonAnimation).
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name;
        public float Duration;
    }

    public class TrackEntry
    {
        public Animation Animation;
        public bool Loop;
        public float TrackTime;
        public float Delay;
        public float timeScale = 1f;
        public TrackEntry Next;
    }

    public class AnimationState
    {
        // The skeleton data's animation lengths in seconds; names not listed last 1 s.
        public Dictionary<string, float> durations = new Dictionary<string, float>();

        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = NewEntry(animationName, loop, 0f);
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
                return tracks[trackIndex] = NewEntry(animationName, loop, delay);

            while (last.Next != null)
                last = last.Next;
            return last.Next = NewEntry(animationName, loop, delay);
        }

        public TrackEntry GetCurrent(int track)
        {
            tracks.TryGetValue(track, out TrackEntry entry);
            return entry;
        }

        public void Update(float delta)
        {
            foreach (int track in new List<int>(tracks.Keys))
            {
                TrackEntry current = tracks[track];
                current.TrackTime += delta * current.timeScale;

                TrackEntry next = current.Next;
                if (!current.Loop && next != null && current.TrackTime >= current.Animation.Duration + next.Delay)
                    tracks[track] = next;
            }
        }

        private TrackEntry NewEntry(string animationName, bool loop, float delay)
        {
            if (!durations.TryGetValue(animationName, out float duration))
                duration = 1f;
            Animation animation = new Animation { Name = animationName, Duration = duration };
            return new TrackEntry { Animation = animation, Loop = loop, Delay = delay };
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state = new Spine.AnimationState();

        void Update()
        {
            state.Update(Time.deltaTime);
        }
    }

    public class SpineAnimationAttribute : PropertyAttribute
    {
    }
}
