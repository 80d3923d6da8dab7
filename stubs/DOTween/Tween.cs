// Stand-in for DOTween (DG.Tweening): Tween, the base of Tweener and Sequence, keeps the timing
// (delay, loops, loop type) shared by both.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float delay;
        internal int loops = 1;                 // -1: endless
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool nestedDone;               // inside a Sequence: reached its end in this pass

        private bool started;
        private float waited;                   // delay time passed
        private float position;                 // time passed since the start, over all loops

        internal Tween()
        {
        }

        // Length of one loop.
        internal abstract float Duration { get; }

        // Reads the start values; called once, when the delay has passed.
        internal abstract void Startup();

        // Sets the values at time (0..Duration) within one loop; laps counts loops done (Incremental).
        internal abstract void Apply(float time, int laps);

        internal virtual bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        // Length of delay plus all loops; an endless tween counts one loop.
        internal float Span => delay + Duration * Math.Max(1, loops);

        internal bool Started => started;

        // Moves on by dt; true once the last loop has ended.
        internal bool Advance(float dt)
        {
            if (waited < delay)
            {
                waited += dt;
                if (waited < delay)
                {
                    return false;
                }
                dt = waited - delay;
            }
            return Goto(position + dt);
        }

        // Jumps to a time after the delay (used by Sequence and Complete); true at the end.
        internal bool Goto(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            position = time;
            float d = Duration;
            int count = loops < 0 ? int.MaxValue : Math.Max(1, loops);
            if (d <= 0f)
            {
                Render(d, 0);
                return loops >= 0;
            }
            if (loops >= 0 && time >= d * count)
            {
                Render(d, count - 1);
                return true;
            }
            int loop = (int)(time / d);
            Render(time - loop * d, loop);
            return false;
        }

        // Sets the end values (not for endless tweens).
        internal void Complete()
        {
            if (loops >= 0 && !TargetDestroyed)
            {
                Goto(Duration * Math.Max(1, loops));
            }
        }

        private void Render(float time, int loop)
        {
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(backwards ? Duration - time : time, loopType == LoopType.Incremental ? loop : 0);
        }
    }
}
