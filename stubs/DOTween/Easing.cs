// Stand-in for DOTween (DG.Tweening): the easing curves (also used by the iTween stand-in).
using System;

namespace DG.Tweening
{
    internal static class Easing
    {
        private const float Back = 1.70158f;

        // Maps t in [0, 1] to the eased progress (Back and Bounce may leave [0, 1] on the way).
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.OutBack:
                    var u = 1f - t;
                    return 1f - u * u * ((Back + 1f) * u - Back);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                default: return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default
            }
        }

        // Four falling parabolas of shrinking height that land on 1.
        private static float OutBounce(float t)
        {
            const float k = 7.5625f, w = 2.75f;
            if (t < 1f / w) return k * t * t;
            if (t < 2f / w) { t -= 1.5f / w; return k * t * t + 0.75f; }
            if (t < 2.5f / w) { t -= 2.25f / w; return k * t * t + 0.9375f; }
            t -= 2.625f / w;
            return k * t * t + 0.984375f;
        }
    }
}
