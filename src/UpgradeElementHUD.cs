/*
 * Shows one owned upgrade in the HUD with its icon, its tier background and its stack count. On
 * hover or selection it raises and tints the background and opens the shared tooltip.
 * SetToolTipReference has to be called before any hover or selection, because every hover path
 * uses the tooltip object and script that it stores. With a gamepad, selection also reports the
 * button through OnElementSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Linq;
using System;

public class UpgradeElementHUD : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    public Upgrade myUpgrade;
    public TextMeshProUGUI stacks;
    public Image background;
    public Image icon;
    public GameObject tooltipObject;
    public TierElement[] tierElements;
    public Navigation navigation;
    public Button button;

    /// <summary>
    /// Local offset of the background while hovered, 20 units above its rest position.
    /// </summary>
    private Vector3 positionOnSelected = new Vector3(0, 20, 0);
    private Vector3 normalPosition = Vector3.zero;
    [SerializeField]
    private Color normalColor, OnSelectColor;

    private Tooltip toolTipScript;

    public Action<Selectable> OnElementSelected;

    public void SetNavigation( Selectable _upSelectable, Selectable _rightSelectable, Selectable _leftSelectable )
    {
        navigation.selectOnUp = _upSelectable;
        navigation.selectOnRight = _rightSelectable;
        navigation.selectOnLeft = _leftSelectable;
        button.navigation = navigation;
    }

    public void SetUpgradeElement() {
        int upgradesStack = GameStateService.Instance.GetUpgradeStack( myUpgrade.upgradeIndex );

        stacks.text = string.Empty;

        // A single stack shows no number, while a stack of 3 shows "3".
        if ( upgradesStack > 1 ) { stacks.text = upgradesStack.ToString(); }

        icon.sprite = myUpgrade.upgradeIcon;
        background.sprite = ChooseBackground();
    }

    public void SetToolTipReference(Tooltip _toolTip) {
        tooltipObject = _toolTip.gameObject;
        toolTipScript = _toolTip;
    }
    
    private Sprite ChooseBackground() {
        // Takes the first tier element whose tier matches the upgrade's tier.
        return tierElements.Where( x => x.tier == myUpgrade.tier ).FirstOrDefault().sprite;
    }

    public void OnSelect(BaseEventData eventData)
    {
        UpgradeHover();
        if ( InputDeviceManager.Instance.gamepad ) {
            // Raised only while a gamepad is in use, so mouse selection does not report it.
            OnElementSelected?.Invoke( button );
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        ClearHover();
        tooltipObject.gameObject.SetActive(false);
    }

    public void OnPointerEnter( PointerEventData eventData )
    {
        UpgradeHover();
    }

    public void OnPointerExit( PointerEventData eventData )
    {
        ClearHover();
    }

    private void UpgradeHover()
    {
        SetEffectToUpgrade( positionOnSelected, OnSelectColor );

        tooltipObject.SetActive( true );
        SetToolTipUI();
    }

    public void ClearHover()
    {
        tooltipObject.SetActive( false );
        SetEffectToUpgrade( normalPosition, normalColor );
        // The tooltip content is refreshed even after the tooltip object has been hidden.
        SetToolTipUI();
    }

    /// <summary>
    /// Puts the background back at rest without touching the tooltip. Unity also calls a method
    /// with this name in the editor when the component is reset.
    /// </summary>
    public void Reset() {
        SetEffectToUpgrade( normalPosition, normalColor );
    }

    private void SetEffectToUpgrade( Vector3 _pos,  Color _color ) {
        background.gameObject.transform.localPosition = _pos;
        background.color = _color;
    }

    public void SetToolTipUI() {
        toolTipScript.SetUI(myUpgrade);
    }
}
