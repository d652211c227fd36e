// Stands in for DOTween Pro's DOTweenAnimation: a component holding one tween description, built on Awake.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>
        /// Only seven tween kinds are built here; the DOTween Pro component also offers others,
        /// such as punch, shake and text tweens.
        /// </summary>
        public enum AnimationType { Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade }

        public string id = "";
        public AnimationType animationType;
        public Component target;          // null: this transform, or this Graphic/SpriteRenderer for Color and Fade
        public float duration = 1, delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay = true, autoKill = true, isRelative;
        public Vector3 endValueV3;
        public float endValueFloat;
        public Color endValueColor = new Color(1, 1, 1, 1);
        public UnityEvent onComplete = new UnityEvent();
        public UnityEvent onRewind = new UnityEvent();   // a backwards play reached the start

        Tween tween;

        void Awake() { CreateTween(); }

        void OnDestroy()
        {
            if (tween != null) tween.Kill();
        }

        void CreateTween()
        {
            Transform tr = target != null ? target.transform : transform;
            switch (animationType)
            {
                case AnimationType.Move: tween = tr.DOMove(endValueV3, duration); break;
                case AnimationType.LocalMove: tween = tr.DOLocalMove(endValueV3, duration); break;
                case AnimationType.Rotate: tween = DOTween.To(tr, () => tr.eulerAngles, v => tr.eulerAngles = v, endValueV3, duration); break;
                case AnimationType.LocalRotate: tween = DOTween.To(tr, () => tr.localEulerAngles, v => tr.localEulerAngles = v, endValueV3, duration); break;
                case AnimationType.Scale: tween = tr.DOScale(endValueV3, duration); break;
                default:
                    Component c = target != null ? target : GetComponent<Graphic>();
                    if (c == null) c = GetComponent<SpriteRenderer>();
                    Graphic g = c as Graphic;
                    SpriteRenderer sr = c as SpriteRenderer;
                    DOGetter<Color> get;
                    DOSetter<Color> set;
                    if (g != null) { get = () => g.color; set = v => g.color = v; }
                    else { get = () => sr.color; set = v => sr.color = v; }
                    if (animationType == AnimationType.Color) tween = DOTween.To(c, get, set, endValueColor, duration);
                    else tween = DOTween.To(c, () => get().a, a => { Color k = get(); k.a = a; set(k); }, endValueFloat, duration);
                    break;
            }
            tween.target = gameObject;
            tween.id = id;
            tween.delay = delay;
            tween.loops = loops;
            tween.loopType = loopType;
            tween.ease = easeType;
            tween.autoKill = autoKill;
            tween.isRelative = isRelative;
            tween.onComplete = onComplete.Invoke;
            tween.onRewind = onRewind.Invoke;
            tween.onKill = () => tween = null;
            if (!autoPlay) tween.Pause();
        }

        public void DOPlay()
        {
            if (tween != null) tween.Play();
        }

        public void DOPlayBackwards()
        {
            if (tween != null) tween.PlayBackwards();
        }

        // fromHere: a relative tween is rebuilt so it runs from where the target is now.
        public void DORestart(bool fromHere = false)
        {
            if (tween == null) return;
            if (fromHere && isRelative) { tween.Kill(); CreateTween(); }
            tween.Restart();
        }

        // The ById forms act on this GameObject's tweens with that id.
        public void DORestartById(string id)
        {
            DOTween.Each(gameObject, id, t => t.Restart());
        }

        public void DOPlayById(string id)
        {
            DOTween.Each(gameObject, id, t => t.Play());
        }
    }
}
