/*
 * Shows one choice on the pick-an-upgrade screen, either an upgrade or a world-item piece.
 * AssignUpgrade must run before SetUI, which fills the icon, tier text and localized name and
 * description, or shows placeholders while the upgrade is still locked. SetWorldItemCard instead
 * clears the upgrade and shows the piece's sprite and its optional animation. The border animator
 * has one bool for each UpgradeTier name, and only the card's tier (S for a world item) is left
 * true. Hover and selection open the shared tooltip through SetToolTipUI, and a click goes to
 * PickAnUpgradeUI.PickCard.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.AI;
using Localization;

public class UpgradeCard : MonoBehaviour
{
    public Upgrade myUpgrade;
    public CardWorldItem cardWorldItem;
    public LocalizationComponent nameComp;
    public LocalizationComponent descriptionComp;
    public TextMeshProUGUI tier;
    public Image upgradeIcon;
    public Image worldItemIcon;
    public Tooltip tooltipScript;

    public Animator BorderSpriteAnimator, cardAnimator;


    public Button cardBtn;
    private Navigation navigation;
    private GameObject tooltipObject;

    private PickAnUpgradeUI pickAnUpgradeUI;
    private RandomUpgradesManager manager;

    private const string animKey = "shardIndex";
    
    private void Awake()
    {
        // Passing true to FindObjectOfType also finds inactive objects, so a tooltip that starts
        // hidden is still found.
        manager = FindObjectOfType<RandomUpgradesManager>( true );
        pickAnUpgradeUI = FindObjectOfType<PickAnUpgradeUI>( true );
        tooltipObject = FindObjectOfType<Tooltip>( true ).gameObject;

        // Navigation is a struct, so setting it here has no effect until SetNavigation copies it
        // into the button.
        navigation.mode = Navigation.Mode.Explicit;
    }

    public void AssignUpgrade( Upgrade _upgrade ) {  myUpgrade = _upgrade; }

    public void SetUI()
    {
        tier.text = myUpgrade.tier.ToString();
        upgradeIcon.enabled = true;
        worldItemIcon.enabled = false;

        if ( GameStateService.Instance.IsUpgradeUnlocked(myUpgrade.upgradeIndex))
        {
            upgradeIcon.sprite = myUpgrade.upgradeIcon;
            nameComp.SetKey( myUpgrade.NameKey );
            descriptionComp.SetKey( myUpgrade.ShorDescKey );
            
        }

        else
        {
            upgradeIcon.sprite = myUpgrade.lockedUpgradeIcon;
            // A locked upgrade shows placeholder text instead of its localized name and
            // description.
            nameComp.SetText("???", () => { Debug.Log("RefreshCallback"); });
            descriptionComp.SetText( "????????", () => { Debug.Log("RefreshCallback"); } );

        }

        DecideTierSprite();
    }

    public void SetWorldItemCard( CardWorldItem _card , int _pieceIndex)
    {
        // With the upgrade cleared, SetToolTipUI returns early, so a world-item card opens no
        // tooltip.
        myUpgrade = null;
        upgradeIcon.enabled = false;
        cardWorldItem = _card;
        worldItemIcon.sprite = cardWorldItem.itemCards[_pieceIndex].sprite;
        worldItemIcon.enabled = true;

        bool hasAnim = cardWorldItem.itemCards[_pieceIndex].hasAnim;

        cardAnimator.enabled = hasAnim;
        if ( hasAnim )
        {
            // The piece index selects the animator state through the shardIndex integer.
            cardAnimator.SetInteger(animKey, _pieceIndex);
        }

        nameComp.SetText("", null);
        descriptionComp.SetText("", null);
        DisableAllTiers();
        BorderSpriteAnimator.SetBool(UpgradeTier.S.ToString(), true);
    }

    public void SetToolTipUI() 
    {
        if (myUpgrade == null) { return; }
        Tooltip currentTooltip = tooltipObject.GetComponent<Tooltip>();

        bool unlocked = GameStateService.Instance.IsUpgradeUnlocked( myUpgrade.upgradeIndex );
        if ( myUpgrade != null && unlocked )
        { 
            tooltipObject.SetActive(true);
            // The tooltip reads the upgrade from a static field, so that field has to be set
            // before SetUI runs.
            Tooltip.myUpgrade = myUpgrade;
            currentTooltip.SetUI();
        }
    }

    public void RemoveToolTipUI() {
        tooltipObject.SetActive(false);
    }

    private void DecideTierSprite()
    {
        DisableAllTiers();
        BorderSpriteAnimator.SetBool(myUpgrade.tier.ToString(), true);
    }

    private void DisableAllTiers() {
        foreach ( UpgradeTier t in System.Enum.GetValues(typeof(UpgradeTier)))
        {
            BorderSpriteAnimator.SetBool(t.ToString(), false);
        }
    }
    public void OnCardClick()
    {
        pickAnUpgradeUI.PickCard(this);
    }

    public void SetNavigation( Selectable _right, Selectable _left ) 
    {
        navigation.selectOnRight = _right;
        navigation.selectOnLeft = _left;
        // Down always leads to the reroll button, whatever the card's position.
        navigation.selectOnDown = pickAnUpgradeUI.rerollBtn;
        cardBtn.navigation = navigation;
    }
}
