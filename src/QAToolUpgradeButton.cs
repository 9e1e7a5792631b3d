/*
 * One upgrade cell on the QA upgrade page. Initialize binds an upgrade, its position and a hover
 * callback, then sets the icon, tier background and stack label. Clicks add or clear stacks in
 * GameStateService and redraw the label. Before Initialize, the null upgrade makes the refresh and
 * the hover do nothing.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QAToolUpgradeButton : MonoBehaviour, IPointerEnterHandler
{
    [SerializeField]
    public Image icon;
    [SerializeField]
    public Image background;
    [SerializeField]
    public TMP_Text stacks;
    [SerializeField]
    public TierElement[] tierElements;

    private Upgrade upgrade;
    /// <summary>
    /// Position in UpgradeCollection given by the owning page. Handle_OnRemove uses it as the stack
    /// key.
    /// </summary>
    private int index;
    private Action<Upgrade> OnUpgradeHover;

    public void Initialize(Upgrade _upgrade, int _index, Action<Upgrade> _onUpgradeHover)
    {
        OnUpgradeHover = _onUpgradeHover;

        upgrade = _upgrade;
        index = _index;
        icon.sprite = upgrade.upgradeIcon;
        background.sprite = ChooseBackground();

        RefreshStacks();
    }

    private Sprite ChooseBackground()
    {
        // Picks the sprite of the first tier element whose tier matches the upgrade's tier.
        return tierElements.FirstOrDefault(x => x.tier == upgrade.tier).sprite;
    }

    public void Handle_OnClick()
    {
        // Adds one stack under the upgrade's own upgradeIndex.
        GameStateService.Instance.IncreaseStacks(upgrade.upgradeIndex, 1);
        RefreshStacks();
    }

    public void Handle_OnRemove()
    {
        // Sets to zero the stack stored under the position passed to Initialize.
        GameStateService.Instance.SetUpgradeStack(index, 0);
        RefreshStacks();
    }

    private void RefreshStacks()
    {
        if(upgrade == null)
        {
            return;
        }

        // A positive count is shown in white. Zero or less is shown as a black "-".
        if(GameStateService.Instance.GetUpgradeStack(upgrade.upgradeIndex) > 0)
        {
            stacks.color = Color.white;
            stacks.text = GameStateService.Instance.GetUpgradeStack(upgrade.upgradeIndex).ToString();
        }
        else
        {
            stacks.color = Color.black;
            stacks.text = "-";
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(upgrade != null)
        {
            OnUpgradeHover?.Invoke(upgrade);
        }        
    }
}
