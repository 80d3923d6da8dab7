// Stand-in for DOTween (DG.Tweening): the shortcut tweens on components; each has its component as
// target and reads the start value when it starts.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 start = default;
            return DOTween.Add(new Tweener(target, duration, () => start = target.anchoredPosition,
                k => target.anchoredPosition = start + (endValue - start) * k));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return DOTween.Add(new Tweener(target, duration, () => start = target.localPosition,
                k => target.localPosition = start + (endValue - start) * k));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return DOTween.Add(new Tweener(target, duration, () => start = target.localScale,
                k => target.localScale = start + (endValue - start) * k));
        }

        // Kills the tweens whose target (or id) is this component.
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
