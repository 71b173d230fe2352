// Stand-in for the Spine runtime's SkeletonGraphic (skeletal animation on UI): its AnimationState
// keeps the animation set on each track; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        public string Animation;
        public bool Loop;
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { Animation = animationName, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            tracks.TryGetValue(trackIndex, out entry);
            return entry;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public Spine.AnimationState AnimationState = new Spine.AnimationState();
    }
}
