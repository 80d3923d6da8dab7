// Stand-in for the Spine runtime: Animation's key search, the CurveTimeline base (linear curves
// only) and TranslateTimeline, which ScaleTimeline in the scripts builds on.
namespace Spine
{
    public class Animation
    {
        public Animation(string name)
        {
            Name = name;
        }

        public string Name { get; }

        // Index of the first key time greater than target; key times sit every step floats.
        // The caller makes sure target lies before the last key.
        internal static int binarySearch(float[] values, float target, int step)
        {
            int low = 0, high = values.Length / step - 1;
            while (low < high)
            {
                int mid = (low + high) / 2;
                if (values[mid * step] > target)
                {
                    high = mid;
                }
                else
                {
                    low = mid + 1;
                }
            }
            return low * step;
        }
    }

    public abstract class CurveTimeline
    {
        protected CurveTimeline(int frameCount)
        {
        }

        public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);

        // Eased progress within the segment after key frameIndex; every segment is linear here.
        public float GetCurvePercent(int frameIndex, float percent) => percent;
    }

    public class TranslateTimeline : CurveTimeline
    {
        internal int boneIndex;
        internal float[] frames; // time, x, y, ...

        public TranslateTimeline(int frameCount) : base(frameCount)
        {
            frames = new float[frameCount * 3];
        }

        public int BoneIndex { get => boneIndex; set => boneIndex = value; }

        public void SetFrame(int frameIndex, float time, float x, float y)
        {
            frameIndex *= 3;
            frames[frameIndex] = time;
            frames[frameIndex + 1] = x;
            frames[frameIndex + 2] = y;
        }

        // Keyed x, y are offsets from the setup position; alpha mixes from the current position.
        public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            if (time < frames[0])
            {
                return;
            }
            Bone bone = skeleton.bones.Items[boneIndex];
            float x, y;
            if (time >= frames[frames.Length - 3])
            {
                x = frames[frames.Length - 2];
                y = frames[frames.Length - 1];
            }
            else
            {
                int frame = Animation.binarySearch(frames, time, 3);
                float prevTime = frames[frame - 3];
                float percent = (time - prevTime) / (frames[frame] - prevTime);
                percent = GetCurvePercent(frame / 3 - 1, percent < 0f ? 0f : percent > 1f ? 1f : percent);
                x = frames[frame - 2] + (frames[frame + 1] - frames[frame - 2]) * percent;
                y = frames[frame - 1] + (frames[frame + 2] - frames[frame - 1]) * percent;
            }
            bone.x += (bone.data.x + x - bone.x) * alpha;
            bone.y += (bone.data.y + y - bone.y) * alpha;
        }
    }
}
