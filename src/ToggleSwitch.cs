/*
 * UI on/off switch that slides its handle between two anchor points, swaps the handle sprite, and
 * fires on or off events when the state actually changes. On enable it snaps to the current
 * fullscreen mode without animating or firing events. Clicks and a group manager both route
 * through SetStateAndStartAnimation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;

public class ToggleSwitch : MonoBehaviour
{
    #region [INSPECTOR] Variables

    [Header("Slider")]
    [SerializeField, Range(0, 1)]
    float m_sliderValue;
    public Image m_handle;
    [SerializeField] Sprite m_spriteModeOn;
    [SerializeField] Sprite m_spriteModeOff;

    [SerializeField] RectTransform pointA;
    [SerializeField] RectTransform pointB;

    Coroutine m_animateSliceCoroutine;


    [Space(10), Header("Animation Section")]
    [SerializeField, Range(0, 1)] float m_animationDuration = 0.5f;
    [SerializeField] AnimationCurve slideEase = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Space(10), Header("Events")]
    [SerializeField] UnityEvent OnToggleOn;
    [SerializeField] UnityEvent OnToggleOff;

    public bool m_currentState { get; private set; }
    #endregion
    #region [PRIVATE] Variables

    private bool previousvalue;
    private Vector3 startX, endX;
    private float handlePos;
    #endregion
    private void Start()
    {
        // Cached for animation. OnEnable runs before Start on the first enable, which is why
        // SetInitialValue reads the anchors directly instead.
        startX = pointA.localPosition;
        endX = pointB.localPosition;
    }
    private void OnEnable()
    {
        SetInitialValue(Screen.fullScreen);
    }
    public void OnClick()
    {
        Toggle();
    }

    void Toggle()
    {
        SetStateAndStartAnimation(!m_currentState);
    }

    public void ToggleByGroupManager(bool valueToSet)
    {
        SetStateAndStartAnimation(valueToSet);
    }

    void SetInitialValue(bool _state)
    {
        // Sets position, state and sprite without invoking events, so syncing to the screen mode
        // does not retrigger a mode change.
        m_handle.transform.localPosition = _state ? pointB.localPosition : pointA.localPosition;
        previousvalue = _state;
        m_currentState = _state;
        Sprite spriteToShow = m_currentState ? m_spriteModeOn : m_spriteModeOff;
        m_handle.sprite = spriteToShow;
    }

    void SetState(bool _state)
    {
        previousvalue = m_currentState;
        m_currentState = _state;

        // Events fire only on a real change; setting the same value again stays silent but still
        // animates.
        if (previousvalue != m_currentState)
        {
            if (m_currentState)
                OnToggleOn?.Invoke();
            else
                OnToggleOff?.Invoke();
        }
    }
    void SetStateAndStartAnimation(bool _valueToSet)
    {
        SetState(_valueToSet);

        // Stops the running slide so that two coroutines never fight; the new one starts from
        // wherever the handle currently sits.
        if (m_animateSliceCoroutine != null) StopCoroutine(m_animateSliceCoroutine);
        m_animateSliceCoroutine = StartCoroutine(AnimateSlider());
    }
    IEnumerator AnimateSlider()
    {
        var _startPosition = m_handle.transform.localPosition;
        var _targetPosition = m_currentState ? endX : startX;
        Sprite spriteToShow = m_currentState ? m_spriteModeOn : m_spriteModeOff;
        // The sprite changes at once, before the slide begins.
        m_handle.sprite = spriteToShow;

        float _time = 0f;

        if (m_animationDuration > 0)
        {
            while (_time < m_animationDuration)
            {
                // Unscaled time lets the switch animate while the game is paused.
                _time += Time.unscaledDeltaTime;
                // For example, with duration 0.5 and 0.1s frames, the curve is sampled at 0.2, 0.4
                // and so on up to 1.
                var _newPos = slideEase.Evaluate(_time / m_animationDuration);
                m_handle.transform.localPosition = Vector3.Lerp(_startPosition, _targetPosition, _newPos);
                yield return null;
            }
        }

        // A duration of zero skips the loop entirely and jumps straight here; otherwise this lands
        // exactly on target.
        m_handle.transform.localPosition = _targetPosition;
    }
}
