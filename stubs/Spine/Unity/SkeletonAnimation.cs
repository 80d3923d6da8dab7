// Stand-in for Spine.Unity's SkeletonAnimation and the Spine runtime's AnimationState/TrackEntry:
// nothing is posed or drawn; the state records the animation set on each track.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; }

        public bool Loop { get; }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(new Animation(animationName), loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        // The entry last set on the track, or null.
        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var entry) ? entry : null;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [SerializeField]
        private string animationName;

        public bool loop;

        [System.NonSerialized]
        public Spine.AnimationState state = new Spine.AnimationState();

        // Setting it plays that animation on track 0 with the current loop flag.
        public string AnimationName
        {
            get => animationName;
            set
            {
                animationName = value;
                if (!string.IsNullOrEmpty(value))
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        // Starts from a fresh state (overwrite) or keeps the current one, then plays AnimationName
        // on track 0 when set.
        public void Initialize(bool overwrite)
        {
            if (overwrite)
            {
                state = new Spine.AnimationState();
            }
            if (!string.IsNullOrEmpty(animationName) && (overwrite || state.GetCurrent(0) == null))
            {
                state.SetAnimation(0, animationName, loop);
            }
        }

        private void Awake()
        {
            Initialize(false);
        }
    }
}
