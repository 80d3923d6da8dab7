using Spine;
using Xunit;

public class SpineTests
{
    [Fact]
    public void RotateAndScaleTimelinesPoseTheBones()
    {
        var arm = new Bone(new BoneData("arm") { Rotation = 10 });
        var body = new Bone(new BoneData("body") { ScaleX = 2 });
        var skeleton = new Skeleton(arm, body);

        var rotate = new RotateTimeline(2) { BoneIndex = 0 };
        rotate.SetFrame(0, 0, 170);
        rotate.SetFrame(1, 1, -170);
        rotate.Apply(skeleton, 0, -1, null, 1);
        Assert.Equal(10, arm.Rotation);
        // 170 to -170 turns the short way, through 180: a quarter of the way is 175, on top of the
        // setup rotation.
        rotate.Apply(skeleton, 0, 0.25f, null, 1);
        Assert.Equal(185, arm.Rotation, 3);
        // Past the last key the bone turns the short way to setup + last key (-160, that is 200).
        rotate.Apply(skeleton, 0, 2, null, 1);
        Assert.Equal(200, arm.Rotation, 3);

        var scale = new ScaleTimeline(2) { BoneIndex = 1 };
        scale.SetFrame(0, 0, 1, 1);
        scale.SetFrame(1, 1, 1.5f, 2);
        scale.Apply(skeleton, 0, 0.5f, null, 1);
        Assert.Equal(2.5f, body.ScaleX, 3);
        Assert.Equal(1.5f, body.ScaleY, 3);
        // Alpha blends from the current scale toward the last key's.
        scale.Apply(skeleton, 0, 3, null, 0.5f);
        Assert.Equal(2.75f, body.ScaleX, 3);
        Assert.Equal(1.75f, body.ScaleY, 3);
    }
}
