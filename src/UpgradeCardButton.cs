/*
 * Forwards pointer and selection events to its UpgradeCard. Mouse hover and gamepad or keyboard
 * selection both show the tooltip on enter or select, and hide it on exit or deselect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UpgradeCardButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
	public UpgradeCard upgradeCard;

	public void OnPointerEnter( PointerEventData eventData )
	{
		upgradeCard.SetToolTipUI();
	}

	public void OnPointerExit( PointerEventData eventData )
	{
		upgradeCard.RemoveToolTipUI();
	}

	/// <summary>
	/// Called when the thing is selected.
	/// </summary>
	/// <param name="eventData"></param>
	void ISelectHandler.OnSelect( BaseEventData eventData )
	{
		upgradeCard.SetToolTipUI();
	}

	public void OnDeselect( BaseEventData eventData )
	{
		upgradeCard.RemoveToolTipUI();
	}
}
