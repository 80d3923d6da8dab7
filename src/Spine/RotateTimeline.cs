namespace Spine
{
    /// <summary>
    /// Keys one bone's rotation; each keyed angle is added to the bone's setup rotation.
    /// </summary>
    public class RotateTimeline : CurveTimeline
    {
        /// <summary>
        /// Offsets from a key's time index: the previous key's time is two back, and this key's
        /// angle is one ahead.
        /// </summary>
        protected const int PREV_FRAME_TIME = -2;
        protected const int FRAME_VALUE = 1;

        internal int boneIndex;
        internal float[] frames; // time, angle, ...

        public RotateTimeline(int frameCount) : base(frameCount)
        {
            // Two floats per key frame, so frameCount 3 gives 6 entries.
            frames = new float[frameCount << 1];
        }

        public int BoneIndex {
            get { return boneIndex; }
            set { boneIndex = value; }
        }
        /** The time in seconds and rotation in degrees for each key frame. */
        public float[] Frames { get { return frames; } set { frames = value; } }

        /** Sets the time in seconds and the angle in degrees for the specified key frame. */
        public void SetFrame(int frameIndex, float time, float angle)
        {
            frameIndex *= 2;
            frames[frameIndex] = time;
            frames[frameIndex + 1] = angle;
        }

        public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            float[] frames = this.frames;
            if (time < frames[0]) return; // Time is before first frame.

            Bone bone = skeleton.bones.Items[boneIndex];

            float amount;
            if (time >= frames[frames.Length - 2])
            { // Time is after last frame.
                // The target is setup rotation plus the last key angle; the loops wrap the
                // difference into [-180, 180] so the bone turns the short way, e.g. 350 becomes
                // -10.
                amount = bone.data.rotation + frames[frames.Length - 1] - bone.rotation;
                while (amount > 180) amount -= 360;
                while (amount < -180) amount += 360;
                bone.rotation += amount * alpha;
                return;
            }

            // Interpolate between the last frame and the current frame.
            int frame = Animation.binarySearch(frames, time, 2);
            float prevRotation = frames[frame - 1];
            float frameTime = frames[frame];
            // Percent runs from 0 at the previous key to 1 at this key, then is clamped and eased
            // by the curve of segment frame/2 - 1.
            float percent = 1 - (time - frameTime) / (frames[frame + PREV_FRAME_TIME] - frameTime);
            percent = GetCurvePercent((frame >> 1) - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));

            // The key-to-key difference is wrapped first so interpolation crosses the shorter arc,
            // e.g. 170 to -170 is +20, not -340.
            amount = frames[frame + FRAME_VALUE] - prevRotation;
            while (amount > 180) amount -= 360;
            while (amount < -180) amount += 360;
            // Wrapped again so the alpha blend from the current rotation also takes the short way.
            amount = bone.data.rotation + (prevRotation + amount * percent) - bone.rotation;
            while (amount > 180) amount -= 360;
            while (amount < -180) amount += 360;
            bone.rotation += amount * alpha;
        }
    }
}
