/*
 * A level entry on a world page of the QA popup. The owning page supplies click and hover
 * callbacks through Setup. A click sends a scene-name suffix built from phase and level, and
 * pointer entry sends assetName for the preview. Until Setup is called, both events do nothing.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class QAToolLevelButton : MonoBehaviour, IPointerEnterHandler
{
    [SerializeField]
    public TMP_Text context;

    [Header("Level naming convention")]

    [SerializeField]
    public int phase;
    public int level;

    [SerializeField]
    public string assetName;

    private Action<string> OnClick;
    private Action<string> OnHover;


    public void Setup(Action<string> _clickCallback, Action<string> _hoverCallback)
    {
        OnClick = _clickCallback;
        OnHover = _hoverCallback;
    }

    public void Handle_OnClick()
    {
        string levelname = GetLevelName(phase, level);
        OnClick?.Invoke(levelname);
    }

    private string GetLevelName(int _phase, int _level)
    {
        // Level -1 maps to "BOSS" and 0 to "start". Any other value gives, for example with phase
        // 2 and level 3, "phase2_3".
        switch(level)
        {
            case -1:
                return "BOSS";
            case 0:
                return "start";
            default:               
                return  $"phase{_phase}_{_level}";
        } 
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnHover?.Invoke(assetName);
    }
}
