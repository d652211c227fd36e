/*
 * Static helpers that build DOTween effects on a GameObject.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 一些基本的特效
/// </summary>
public class TweenEffectUtils
{

    /**
     *  闪烁
     */
    public static void goTwinkleEffect(GameObject go, string targetAlpg, float durationTime, float repeatTime)
    {

    }

    /**
     *  缩放
     */
    public static void goScale()
    {

    }

    /**
     *  弹跳
     */
    public static void goBounceEffect(GameObject go, Vector3 offV, float durationTime)
    {

        // Both targets are computed when the sequence is built. From (0,0,0) with offV (0,1,0) and
        // 0.5 s, the object moves to (0,1,0), then back to (0,0,0), taking 1 s in total.
        DOTween.Sequence()
            .Append(go.transform.DOMove(go.transform.position + offV, durationTime))
            .Append(go.transform.DOMove(go.transform.position, durationTime));
    }
}
