/*
 * Scrolls a vertical ScrollRect so that an item given by index comes into view, easing there with
 * a coroutine that runs on unscaled time. A new request cuts short the previous scroll, and
 * enabling the object snaps back to the top.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Settings_AutoScroll : MonoBehaviour
{
    #region [INSPECTOR] Variables

    [SerializeField] ScrollRect scrollRect;
    [SerializeField] float autoScrollSpeed;

    [SerializeField] bool smoothScrollEnabled;
    /// <summary>
    /// Normalized (0, 1) is the top of a vertical scroll view.
    /// </summary>
    Vector2 defaultPos = new Vector2(0, 1);
    #endregion

    #region [PRIVATE] Variables
    int totalItems;
    RectTransform contentRectTransform;
    Coroutine scrollCoroutine;
    Vector2 lastTarget;
    #endregion

    #region [UNITY] METHODS
    private void Start()
    {
        contentRectTransform = scrollRect.content.GetComponent<RectTransform>();
        // One child is left out of the count, so valid indices run from 0 to childCount - 2.
        totalItems = contentRectTransform.childCount - 1;
    }

    public void ScrollToItem(int index)
    {
        if (index >= 0 && index < totalItems)
        {
            // Calcular la posición normalizada del elemento
            float normalizedIndex = (float)index / (totalItems - 1);

            // Calcular la posición objetivo en el rango normalizado (0 a 1)
            Vector2 targetNormalizedPosition = new Vector2(0, 1 - normalizedIndex);

            // Detener cualquier corrutina de desplazamiento en curso
            if (scrollCoroutine != null)
            {
                StopCoroutine(scrollCoroutine);
                // Snaps to the interrupted scroll's target so the new scroll starts from where the
                // old one would have ended.
                scrollRect.normalizedPosition = lastTarget;
            }
            // Iniciar la corrutina para el desplazamiento suave
            scrollCoroutine = StartCoroutine(ScrollCoroutine(targetNormalizedPosition));
        }
    }

    IEnumerator ScrollCoroutine(Vector2 targetNormalizedPosition)
    {
        lastTarget = targetNormalizedPosition;
        while (Vector2.Distance(scrollRect.normalizedPosition, targetNormalizedPosition) > 0.01f)
        {
            // Moves a fixed fraction of the remaining gap each frame, so the motion slows near the
            // end. For example, speed 10 at 0.016s per frame closes 16%. Unscaled time keeps it
            // moving while the game is paused.
            scrollRect.normalizedPosition = Vector2.Lerp(scrollRect.normalizedPosition, targetNormalizedPosition, autoScrollSpeed * Time.unscaledDeltaTime);
            yield return null;
        }
        // The loop stops within 0.01, so the final snap lands exactly on target.
        scrollRect.normalizedPosition = targetNormalizedPosition;
    }
    private void OnEnable()
    {
        ResetPosition();
    }

    public void ResetPosition()
    {
        scrollRect.normalizedPosition = defaultPos;
        // Also resets lastTarget, so a later interrupt cannot snap back to an old target.
        lastTarget = defaultPos;
    }
    #endregion
}
