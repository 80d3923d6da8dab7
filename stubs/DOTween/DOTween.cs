// Stand-in for DOTween (DG.Tweening): the DOTween class that makes, kills and runs the tweens.
// The engine stand-in's frame loop drives it through HostUpdate and clears it with HostReset.
using System.Collections.Generic;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Running tweens, oldest first; tweens inside a Sequence are not here.
        private static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Add(new Tweener(null, duration, () => start = getter(), k => setter(start + (endValue - start) * k)));
        }

        public static Sequence Sequence() => Add(new Sequence());

        // Kills the tweens whose id or target is targetOrId; complete first sets each to its end and
        // fires its OnComplete. Returns how many were killed.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            var hits = tweens.FindAll(t => Equals(t.id, targetOrId) || Equals(t.target, targetOrId));
            int count = 0;
            foreach (var t in hits)
            {
                if (t.killed)
                {
                    continue; // killed meanwhile by a callback
                }
                Remove(t);
                count++;
                if (complete && t.loops >= 0 && !t.TargetDestroyed)
                {
                    t.Complete();
                    t.onComplete?.Invoke();
                }
            }
            return count;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        // Takes the tween off the list without killing it (it now runs inside a Sequence).
        internal static void Detach(Tween t) => tweens.Remove(t);

        internal static void Remove(Tween t)
        {
            t.killed = true;
            tweens.Remove(t);
        }

        // Advances every tween by deltaTime (scaled time); tweens made meanwhile wait for the next call.
        internal static void HostUpdate(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed)
                {
                    continue;
                }
                if (t.TargetDestroyed)
                {
                    Remove(t);
                    continue;
                }
                if (t.Advance(deltaTime) && !t.killed)
                {
                    Remove(t);
                    t.onComplete?.Invoke();
                }
            }
        }

        // Drops every tween without completing it.
        internal static void HostReset()
        {
            foreach (var t in tweens)
            {
                t.killed = true;
            }
            tweens.Clear();
        }
    }
}
