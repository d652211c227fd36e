// Stands in for DOTween's shortcut extension methods on Transform, UI graphics, AudioSource and Component.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(t, () => t.position, v => t.position = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(t, () => t.localPosition, v => t.localPosition = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(t, () => t.localPosition.x, x =>
            {
                Vector3 p = t.localPosition;
                p.x = snapping ? MathF.Round(x) : x;
                t.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Scale kicks out by `punch` and springs back to where it started: `vibrato` swings a second,
        // each smaller, the ones against the punch scaled by `elasticity`.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            int lobes = Math.Max(1, (int)(vibrato * duration) - 1);
            Tweener tw = new Tweener { target = t, duration = duration };
            tw.setup = () =>
            {
                Vector3 a = t.localScale;
                return x =>
                {
                    float u = Math.Clamp(x, 0, 1) * lobes, k = MathF.Min(MathF.Floor(u), lobes - 1);
                    // Elasticity is used as given here, while DOTween's own punch tweens clamp it
                    // to 0..1, so in this stub a value above 1 makes the back swings larger than
                    // the punch.
                    float w = (1 - k / lobes) * (k % 2 == 0 ? 1 : -elasticity) * MathF.Sin(MathF.PI * (u - k));
                    t.localScale = a + punch * w;
                };
            };
            return DOTween.Add(tw);
        }

        // Moves in a line to endValue while hopping numJumps parabolas of height jumpPower.
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            if (numJumps < 1) numJumps = 1;
            Tweener hop = new Tweener { target = t, duration = duration, ease = Ease.Linear };
            hop.setup = () =>
            {
                Vector3 a = t.position;
                return x =>
                {
                    float u = x * numJumps - MathF.Floor(x * numJumps);
                    Vector3 p = a + (endValue - a) * x;
                    p.y += jumpPower * 4 * u * (1 - u);
                    t.position = Snap(p, snapping);
                };
            };
            Sequence s = DOTween.Sequence().Append(hop);
            s.target = t;
            return s;
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return DOTween.To(g, () => g.color.a, a => { Color c = g.color; c.a = a; g.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource s, float endValue, float duration)
        {
            return DOTween.To(s, () => s.volume, v => s.volume = v, Math.Clamp(endValue, 0, 1), duration);
        }

        public static Tweener DOPitch(this AudioSource s, float endValue, float duration)
        {
            return DOTween.To(s, () => s.pitch, v => s.pitch = v, endValue, duration);
        }

        // Plays the paused tweens whose target is this component; returns how many.
        public static int DOPlay(this Component c)
        {
            return DOTween.Each(c, null, t => t.Play());
        }
    }
}
