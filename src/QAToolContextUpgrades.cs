/*
 * Drives the upgrade page of the QA popup. Start pairs each pre-placed button with the upgrade at
 * the same position in UpgradeCollection and gives it this class's hover handler. Hovering a
 * button fills the detail pane with that upgrade's icon, localized name, long description and tier
 * colour. The upgrades list needs at least UpgradeCount buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QAToolContextUpgrades : MonoBehaviour
{
    [SerializeField]
    public List<QAToolUpgradeButton> upgrades;
    [SerializeField]
    public TierData[] tierData;
    [SerializeField]
    public GameObject prefab;
    [SerializeField]
    public Transform layout;

    [Space]
    [Header("Hover")]

    [SerializeField]
    public Image icon;
    [SerializeField]
    public Image background;
    [SerializeField]
    public Localization.LocalizationComponent header;
    [SerializeField]
    public Localization.LocalizationComponent description;

    private void Start()
    {
        for (int i = 0; i < UpgradeCollection.Instance.UpgradeCount; i++)
        {
            upgrades[i].Initialize(UpgradeCollection.Instance.upgrades[i], i, Handle_OnHover);
        }
    }

    public void Handle_OnHover(Upgrade _upgrade)
    {
        icon.sprite = _upgrade.upgradeIcon;
        header.SetKey(_upgrade.NameKey);
        description.SetKey(_upgrade.LongDescKey);
        background.color = ChooseBackgroundColor(_upgrade.tier);
    }

    private Color ChooseBackgroundColor(UpgradeTier _tier)
    {
        // TierData is a struct, so with no matching tier FirstOrDefault returns a default entry
        // and the background becomes transparent black (0,0,0,0).
        return tierData.FirstOrDefault(x => object.Equals(x.tier, _tier)).color;
    }

    [Serializable]  
    public struct TierData
    {
        public UpgradeTier tier;
        public Color color;
    }
}
