using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the pick-an-upgrade screen (on the "LevelLoader" object). A request pauses the game and
/// offers two upgrades drawn by tier weight, plus the world card when a shard of the world item
/// tied to the request's tier is still due. In impossible mode only the world card is offered.
/// Requests arriving while a pick is open wait their turn.
/// </summary>
public class RandomUpgradesManager : MonoBehaviour
{
    #region Inspector
    [SerializeField] private PickAnUpgradeUI m_pickUI;
    // Chance of each tier, indexed by UpgradeTier (S, A, B); within a tier the upgrades' own
    // probabilityPoints decide.
    [SerializeField] private int[] m_tierWeights = { 10, 30, 60 };
    #endregion

    #region Private
    private readonly Queue<PickupTier> m_pending = new Queue<PickupTier>();
    private bool m_picking;
    private PauseMenu m_pauseMenu;

    private PickAnUpgradeUI PickUI
    {
        get
        {
            if (m_pickUI == null)
            {
                m_pickUI = FindObjectOfType<PickAnUpgradeUI>(true);
            }
            return m_pickUI;
        }
    }

    private PauseMenu PauseMenu
    {
        get
        {
            if (m_pauseMenu == null)
            {
                m_pauseMenu = FindObjectOfType<PauseMenu>();
            }
            return m_pauseMenu;
        }
    }
    #endregion

    #region Public
    public void RequestUpgrade(PickupTier _tier)
    {
        if (m_picking)
        {
            m_pending.Enqueue(_tier);
            return;
        }

        Open(_tier);
    }

    /// <summary>
    /// Closes the screen and resumes before the reward is given, so a world item completed by a
    /// shard can start its own cinematic pause.
    /// </summary>
    public void PickCard(UpgradeCard _card)
    {
        if (!m_picking || _card == null)
        {
            return;
        }

        m_picking = false;
        PickUI.gameObject.SetActive(false);

        if (PauseMenu != null)
        {
            PauseMenu.ResumeTheGameAfterUpgrades();
        }

        if (_card.myUpgrade != null)
        {
            GiveUpgrade(_card.myUpgrade);
        }
        else if (_card.cardWorldItem != null)
        {
            GameStateService.Instance.AddShardForID(_card.cardWorldItem.world.ToString());
        }

        if (m_pending.Count > 0)
        {
            Open(m_pending.Dequeue());
        }
    }

    /// <summary>
    /// Draws the two upgrade cards again, avoiding the ones just shown while others are left; the
    /// world card stays. The picker's roll counter (the GamblerDuck stack per level) pays for it.
    /// </summary>
    public void Rerroll()
    {
        if (!m_picking || GameStateService.Instance.ImpossibleModeActive)
        {
            return;
        }

        List<Upgrade> shown = new List<Upgrade>();
        foreach (UpgradeCard card in UpgradeCards())
        {
            if (card.gameObject.activeSelf && card.myUpgrade != null)
            {
                shown.Add(card.myUpgrade);
            }
        }

        DrawUpgradeCards(shown);
        PickUI.ConfigCards();
    }
    #endregion

    #region Private
    private void Open(PickupTier _tier)
    {
        bool impossible = GameStateService.Instance.ImpossibleModeActive;
        CardWorldItem worldItem = FindDueWorldCard(_tier);

        // Impossible mode offers world pieces only; with none due there is nothing to pick.
        if (impossible && worldItem == null)
        {
            return;
        }

        m_picking = true;

        if (PauseMenu != null)
        {
            PauseMenu.PauseTheGameForUpgrades();
        }

        // Active first, so the cards are awake before they are filled and linked.
        PickUI.gameObject.SetActive(true);

        foreach (UpgradeCard card in UpgradeCards())
        {
            card.gameObject.SetActive(!impossible);
        }

        if (!impossible)
        {
            DrawUpgradeCards(null);
        }

        PickUI.worldCard.gameObject.SetActive(worldItem != null);
        if (worldItem != null)
        {
            int shards = GameStateService.Instance.GetWorldItemStateWithID(worldItem.world.ToString()).shards;
            PickUI.worldCard.SetWorldItemCard(worldItem, Mathf.Min(shards, worldItem.itemCards.Length - 1));
        }

        PickUI.ConfigCards();
    }

    private UpgradeCard[] UpgradeCards()
    {
        return new UpgradeCard[] { PickUI.upgradeCard1, PickUI.upgradeCard2 };
    }

    /// <summary>
    /// Fills both upgrade cards with different upgrades; a card with nothing left to offer hides.
    /// </summary>
    private void DrawUpgradeCards(List<Upgrade> _avoid)
    {
        List<Upgrade> drawn = new List<Upgrade>();

        foreach (UpgradeCard card in UpgradeCards())
        {
            Upgrade upgrade = Draw(drawn, _avoid);
            card.gameObject.SetActive(upgrade != null);

            if (upgrade != null)
            {
                drawn.Add(upgrade);
                card.AssignUpgrade(upgrade);
                card.SetUI();
            }
        }
    }

    private Upgrade Draw(List<Upgrade> _drawn, List<Upgrade> _avoid)
    {
        List<Upgrade> candidates = UpgradeCollection.Instance.upgrades.FindAll(u => CanStack(u) && !_drawn.Contains(u));

        if (_avoid != null)
        {
            List<Upgrade> fresh = candidates.FindAll(u => !_avoid.Contains(u));
            if (fresh.Count > 0)
            {
                candidates = fresh;
            }
        }

        if (candidates.Count == 0)
        {
            return null;
        }

        List<UpgradeTier> tiers = candidates.Select(u => u.tier).Distinct().ToList();
        UpgradeTier tier = tiers[MathLib.Choose(tiers.Select(TierWeight).ToArray())];

        List<Upgrade> inTier = candidates.FindAll(u => u.tier == tier);
        return inTier[MathLib.Choose(inTier.Select(u => u.probabilityPoints).ToArray())];
    }

    /// <summary>
    /// Only upgrades the saved state has a slot for.
    /// </summary>
    private bool CanStack(Upgrade _upgrade)
    {
        return _upgrade != null && _upgrade.upgradeIndex < GameStateService.Instance.GetUpgradesCount();
    }

    private int TierWeight(UpgradeTier _tier)
    {
        int index = (int)_tier;
        return m_tierWeights != null && index < m_tierWeights.Length ? m_tierWeights[index] : 0;
    }

    /// <summary>
    /// The world card of _tier whose item still misses a shard (None never has one).
    /// </summary>
    private CardWorldItem FindDueWorldCard(PickupTier _tier)
    {
        CardWorldItem[] cards = UpgradeCollection.Instance.worldCards;
        if (_tier == PickupTier.None || cards == null)
        {
            return null;
        }

        foreach (CardWorldItem card in cards)
        {
            if (card != null && card.pickupTier == _tier && card.itemCards != null && card.itemCards.Length > 0
                && GameStateService.Instance.CanSpawnShardForID(card.world.ToString()))
            {
                return card;
            }
        }

        return null;
    }

    /// <summary>
    /// One more stack in the game state, its effects reapplied on the player, and a duckling for
    /// it as the player's own loading makes one per stack.
    /// </summary>
    private void GiveUpgrade(Upgrade _upgrade)
    {
        GameStateService.Instance.IncreaseStacks(_upgrade.upgradeIndex);
        // The tooltip shown after the pick reads this.
        Tooltip.myUpgrade = _upgrade;

        Player player = FindObjectOfType<Player>();
        if (player == null)
        {
            return;
        }

        player.RefreshUpgrades();

        if (player.duckling != null)
        {
            player.SpawnDuckling(_upgrade, _upgrade.upgradeIndex);
        }
    }
    #endregion
}
