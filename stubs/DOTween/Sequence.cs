// Stand-in for DOTween (DG.Tweening): Sequence, tweens played one after another as one tween.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private readonly List<float> offsets = new List<float>();
        private float duration;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        // Moves the tween into the sequence, after the tweens already there.
        public Sequence Append(Tween t)
        {
            DOTween.Detach(t);
            children.Add(t);
            offsets.Add(duration);
            duration += t.Span;
            return this;
        }

        internal override float Duration => duration;

        internal override bool TargetDestroyed => children.Exists(c => c.TargetDestroyed);

        internal override void Startup()
        {
        }

        internal override void Apply(float time, int laps)
        {
            if (duration > 0f)
            {
                time = Easing.Evaluate(ease, time / duration) * duration;
            }
            // Children not reached yet go back to their start (last first), then the reached ones
            // are played in order, so the one at the current time has the last word.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                var c = children[i];
                if (time < offsets[i] + c.delay)
                {
                    c.nestedDone = false;
                    if (c.Started)
                    {
                        c.Goto(0f);
                    }
                }
            }
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                float local = time - offsets[i] - c.delay;
                if (local < 0f)
                {
                    continue;
                }
                float length = c.Span - c.delay;
                c.Goto(local < length ? local : length);
                if (local < length)
                {
                    c.nestedDone = false;
                }
                else if (!c.nestedDone)
                {
                    c.nestedDone = true;
                    c.onComplete?.Invoke();
                }
            }
        }
    }
}
