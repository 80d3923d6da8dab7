// Stand-in for DOTween (DG.Tweening): the Ease and LoopType enums and the callback delegates.
namespace DG.Tweening
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        InCubic, OutCubic,
        OutExpo,
        OutBack,
        InBounce, OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }
}
