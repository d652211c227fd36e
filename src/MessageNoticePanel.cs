/*
 * Shows a short notice that scales in with an OutBack ease when enabled. It closes itself two
 * seconds later, or at once on the first mouse press. Closing scales down over animationTime, then
 * a second coroutine deactivates the object and leaves its scale at zero, so the next OnEnable
 * grows it from nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MessageNoticePanel : MonoBehaviour
{
    public Text messageTx;

    Coroutine closeCoroutine;
    Coroutine disableCoroutine;
    bool isClosing = false;
    float animationTime = 0.4f;

    private void OnEnable()
    {
        OpenAnimation();
        isClosing = false;
        closeCoroutine = StartCoroutine(CloseAnimation(2.0f));
    }

    void OpenAnimation()
    {
        transform.DOScale(new Vector2(1.0f, 1.0f), animationTime).SetEase(Ease.OutBack);
    }
    IEnumerator CloseAnimation(float delay)
    {
        // This runs before the caller stores the new coroutine, so closeCoroutine is still the
        // earlier timed close. Stopping it keeps an early click from closing twice.
        if (closeCoroutine != null)
        {
            StopCoroutine(closeCoroutine);
        }
        yield return new WaitForSeconds(delay);
        this.transform.DOScale(new Vector2(0.0f, 0.0f), animationTime).SetEase(Ease.InBack);
        if (disableCoroutine != null)
        {
            StopCoroutine(disableCoroutine);
        }
        disableCoroutine = StartCoroutine(DissableWork(animationTime));
    }
    IEnumerator DissableWork(float delay)
    {//上个动画结束后关掉
        yield return new WaitForSeconds(delay);
        this.gameObject.SetActive(false);
        transform.localScale = new Vector2(0.0f, 0.0f);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && isClosing == false)
        {
            isClosing = true;
            closeCoroutine = StartCoroutine(CloseAnimation(0.0f));
        }
    }
}
