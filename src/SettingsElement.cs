/*
 * Tags a settings UI element with its content index and receives selection events for it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsElement : MonoBehaviour, ISelectHandler
{
    [Tooltip("index of the content element where this object is located")]
    public int ElementIndex;

    public void OnSelect(BaseEventData eventData)
    {
        var gamepad = InputDeviceManager.Instance.gamepad;
    }
}
