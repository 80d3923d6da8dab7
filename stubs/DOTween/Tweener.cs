// Stand-in for DOTween (DG.Tweening): Tweener, a tween of one value from its start to an end value.
using System;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        private readonly float duration;
        private readonly Action startup;        // reads the start value
        private readonly Action<float> setAt;   // sets start + (end - start) * k

        internal Tweener(object target, float duration, Action startup, Action<float> setAt)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.setAt = setAt;
        }

        internal override float Duration => duration;

        internal override void Startup() => startup();

        internal override void Apply(float time, int laps)
        {
            float p = duration > 0f ? Easing.Evaluate(ease, time / duration) : 1f;
            setAt(laps + p);
        }
    }
}
