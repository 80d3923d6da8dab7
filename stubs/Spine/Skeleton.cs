// Stand-in for the Spine runtime: BoneData (a bone's setup pose), Bone (its current pose),
// Skeleton (the bones) and Event (fired by timelines; none of the scripts' timelines fire any).
namespace Spine
{
    public class BoneData
    {
        internal string name;
        internal float x, y, rotation, scaleX = 1f, scaleY = 1f;

        public BoneData(string name)
        {
            this.name = name;
        }

        public float Rotation { get => rotation; set => rotation = value; }
        public float ScaleX { get => scaleX; set => scaleX = value; }
        public float ScaleY { get => scaleY; set => scaleY = value; }
    }

    public class Bone
    {
        internal BoneData data;
        internal float x, y, rotation, scaleX, scaleY;

        // Starts in the setup pose.
        public Bone(BoneData data)
        {
            this.data = data;
            x = data.x;
            y = data.y;
            rotation = data.rotation;
            scaleX = data.scaleX;
            scaleY = data.scaleY;
        }

        public float Rotation { get => rotation; set => rotation = value; }
        public float ScaleX { get => scaleX; set => scaleX = value; }
        public float ScaleY { get => scaleY; set => scaleY = value; }
    }

    public class Skeleton
    {
        internal ExposedList<Bone> bones = new ExposedList<Bone>();

        // Bone i is the one timelines address with boneIndex i.
        public Skeleton(params Bone[] bones)
        {
            foreach (var bone in bones)
            {
                this.bones.Add(bone);
            }
        }

        public ExposedList<Bone> Bones => bones;
    }

    public class Event
    {
    }
}
