/*
 * Animates a bone's X and Y scale from key frames stored three floats apiece (time, x, y) in the
 * array inherited from TranslateTimeline. Before the first key nothing changes and past the last
 * key the final values are used. Otherwise the two keys around the time are interpolated through
 * the curve, scaled by the bone's setup scale, and blended into the current scale by alpha.
 */
namespace Spine
{
    public class ScaleTimeline : TranslateTimeline
    {
        public ScaleTimeline(int frameCount) : base(frameCount)
        {
        }

        public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            float[] frames = this.frames;
            if (time < frames[0]) return; // Time is before first frame.

            Bone bone = skeleton.bones.Items[boneIndex];
            if (time >= frames[frames.Length - 3])
            { // Time is after last frame.
                // With alpha 1 this sets scaleX to setup scale times the key value; with setup 1,
                // current 1, key 2 and alpha 0.5 it becomes 1.5.
                bone.scaleX += (bone.data.scaleX * frames[frames.Length - 2] - bone.scaleX) * alpha;
                bone.scaleY += (bone.data.scaleY * frames[frames.Length - 1] - bone.scaleY) * alpha;
                return;
            }

            // Interpolate between the last frame and the current frame.
            int frame = Animation.binarySearch(frames, time, 3);
            float prevX = frames[frame - 2];
            float prevY = frames[frame - 1];
            float frameTime = frames[frame];
            // For an earlier key at 1 s, a later key at 2 s and time 1.25 this gives 1 - (-0.75 /
            // -1) = 0.25.
            float percent = 1 - (time - frameTime) / (frames[frame - 3] - frameTime);
            // frame / 3 - 1 is the index of the earlier key, whose curve eases this segment.
            percent = GetCurvePercent(frame / 3 - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));

            bone.scaleX += (bone.data.scaleX * (prevX + (frames[frame + 1] - prevX) * percent) - bone.scaleX) * alpha;
            bone.scaleY += (bone.data.scaleY * (prevY + (frames[frame + 2] - prevY) * percent) - bone.scaleY) * alpha;
        }
    }
}
