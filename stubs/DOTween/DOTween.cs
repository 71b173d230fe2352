// Stand-in for DOTween (tween library): DOTween.To and Transform.DOScale give a Tweener that
// advances linearly on the engine's frames, driven by a hidden "[DOTween]" component as the real
// library does, and ends on the target value.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public class Tweener
    {
        internal Action<float> apply;
        internal float duration;
        internal float elapsed;
    }

    public class DOTween : MonoBehaviour
    {
        static DOTween instance;
        static readonly List<Tweener> tweens = new List<Tweener>();

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            // Progress is applied linearly here, while DOTween's default ease is OutQuad, so real
            // tweens start faster and slow down toward the end.
            return Add(new Tweener { apply = t => setter(startValue + (endValue - startValue) * t), duration = duration });
        }

        internal static Tweener Add(Tweener tween)
        {
            if (instance == null)
            {
                tweens.Clear();
                instance = new GameObject("[DOTween]").AddComponent<DOTween>();
            }
            tweens.Add(tween);
            return tween;
        }

        void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                tween.elapsed += Time.deltaTime;
                float t = tween.duration <= 0 ? 1 : Math.Min(tween.elapsed / tween.duration, 1);
                tween.apply(t);
                if (t >= 1)
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            Action<float> apply = t => target.localScale = new Vector3(from.x + (endValue.x - from.x) * t, from.y + (endValue.y - from.y) * t, from.z + (endValue.z - from.z) * t);
            return DOTween.Add(new Tweener { apply = apply, duration = duration });
        }
    }
}
