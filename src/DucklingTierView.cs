/*
 * Shows how many upgrades of one tier are unlocked, as "unlocked/total" text and a fill amount,
 * and fires OnTierComplete when every one is unlocked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DucklingTierView : MonoBehaviour
{
    public UpgradeTier tier;
    public TMP_Text progress;
    public Image filler;
    public UnityEvent OnTierComplete;
    private List<Upgrade> upgrades;

    private IEnumerator Start()
    {
        // Waits one frame before counting, so the count runs after the Start calls of that first
        // frame.
        yield return 0;
        Initialize();
    }
    private void Initialize()
    {
        upgrades = new List<Upgrade>();
        upgrades.AddRange(UpgradeCollection.Instance.upgrades.Where(u => u.tier == tier));
        int count = 0;

        foreach(Upgrade upgrade in upgrades)
        {
            if(GameStateService.Instance.IsUpgradeUnlocked(upgrade.upgradeIndex))
            {
                count++;
            }
        }

        progress.text = $"{count}/{upgrades.Count}";
        // For example, 3 of 4 unlocked shows "3/4" and a 0.75 fill; a tier with no upgrades gives
        // 0/0, a NaN fill, and still meets the completion check.
        filler.fillAmount = ((float)count/upgrades.Count);

        if(count == upgrades.Count)
        {
            OnTierComplete?.Invoke();
        }
    }
}
