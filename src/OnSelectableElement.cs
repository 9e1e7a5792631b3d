/*
 * Raises the OnSelectElement callback whenever the UI EventSystem selects this element; nothing
 * happens if no callback is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnSelectableElement : MonoBehaviour, ISelectHandler
{
    public Action OnSelectElement;

    public void OnSelect(BaseEventData eventData)
    {
        OnSelectElement?.Invoke();
    }

}
