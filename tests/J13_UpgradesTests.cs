/*
 * Drives the upgrade flow end to end. A level is booted, the test acts through trigger messages,
 * button clicks, manager calls or UI selection, and then asserts on the pick screen, the HUD, the
 * saved stacks and the recorded sound events. The flow runs from an egg pickup through the pick
 * screen to the HUD, with rerolls, boss-tier world cards, the shop and the collection screen along
 * the way. Every test starts from BootToLevel, so the helpers that read m_pick, m_hud or m_manager
 * are valid only after it has run. UnityEngine.Random is seeded with 7 before each level loads, so
 * card draws repeat from run to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J13_UpgradesTests : GameTest
{
    /// <summary>
    /// Filled by BootToLevel from the loaded level; the helpers below read these fields, so they
    /// are null until BootToLevel has run.
    /// </summary>
    private Player m_player;
    private PickAnUpgradeUI m_pick;
    private CanvasUpgradeHUD m_hud;
    private RandomUpgradesManager m_manager;

    /// <summary>
    /// The menu booted (services and save loaded), then a level with the player, its HUDs and
    /// the pick screen, run until the player's late start has loaded the upgrades.
    /// </summary>
    private void BootToLevel(Action _beforeLevel = null)
    {
        BootToMenu();
        // A fixed seed makes the drawn cards the same on every run, which the tier-weight ranges
        // and the reroll comparisons depend on.
        UnityEngine.Random.InitState(7);
        // Runs after the save is loaded but before the level exists, so stacks written here are
        // already in place when the player loads its upgrades.
        _beforeLevel?.Invoke();
        Level level = Level.Load();
        (m_player, m_hud, m_pick, m_manager) = (level.Player, level.Hud, level.PickUI, level.Manager);
    }

    /// <summary>
    /// The world-1 card asset: its three pieces, offered for the world-1 boss tier.
    /// </summary>
    private static CardWorldItem WorldCard()
    {
        // Built in memory rather than loaded from assets, so a test can install it into
        // UpgradeCollection.worldCards. Only the third piece (i == 2) has an animation.
        CardWorldItem card = ScriptableObject.CreateInstance<CardWorldItem>();
        card.world = Worlds.world1;
        card.pickupTier = PickupTier.upgradeB1;
        card.itemCards = Enumerable.Range(0, 3).Select(i => new ItemCard { sprite = Level.NewSprite("piece" + i), hasAnim = i == 2 }).ToArray();
        return card;
    }

    private static void Touch(Component _receiver, Component _other)
    {
        // Calls the receiver's trigger handler directly instead of waiting for physics, so the
        // effect can be asserted on the very next line. The argument is the first Collider2D found
        // on the other object's GameObject.
        _receiver.gameObject.SendMessage("OnTriggerEnter2D", _other.GetComponent<Collider2D>());
    }

    private HashSet<Upgrade> Offered()
    {
        // Hidden cards are left out, and the set drops duplicates, so a count of 2 means two
        // different upgrades are on show.
        return new HashSet<Upgrade>(new[] { m_pick.upgradeCard1, m_pick.upgradeCard2 }.Where(c => c.gameObject.activeSelf).Select(c => c.myUpgrade));
    }

    private static string TooltipKey(Tooltip _tooltip)
    {
        // Reads Tooltip's private m_nameComp by reflection. If that field is renamed, GetField
        // returns null and GetValue throws a NullReferenceException.
        return ((LocalizationComponent)typeof(Tooltip).GetField("m_nameComp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_tooltip)).m_Key;
    }

    [Fact]
    public void EggGrabbedAtLevelEndOffersCardsAndThePickedOneIsStackedAndShown()
    {
        BootToLevel();
        // The egg is placed one unit to the right of the player; the following frame lets its
        // start-up code run before it is touched.
        WeaponPickUp egg = Level.Egg(m_player.transform.position + Vector3.right);
        PlayerLoopHost.RunFrame();

        // The first touch does not collect the egg. It starts following the player and turns off
        // its own trigger, so it can't be collected mid-level.
        Touch(m_player, egg.triggerCollider);
        Assert.True(egg.eggWithLegs.isFollowing);
        Assert.False(egg.triggerCollider.enabled);

        // The flag is static, so the level end is simulated by setting it directly. Within 60
        // frames the following egg's trigger must come back on for the second touch to count.
        WeaponPickUp.levelCompleted = true;
        Assert.True(PlayerLoopHost.RunUntil(() => egg.triggerCollider.enabled, 60), Level.Errors());
        Touch(m_player, egg.triggerCollider);

        Assert.True(m_pick.gameObject.activeSelf, Level.Errors());
        // The pick screen pauses the game in two ways: timeScale is 0 and the pause menu's flag is
        // set. The card pick below has to undo both.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PauseMenu.GameIsPaused);
        Upgrade offered = m_pick.upgradeCard1.myUpgrade;
        Assert.Equal(2, Offered().Count);
        Assert.False(m_pick.worldCard.gameObject.activeSelf);

        PlayerLoopHost.RunFrame();
        // Clicking the card's button goes through the same path as a player click. Afterwards the
        // saved stack, the first HUD slot, the tooltip and a single duckling all reflect the one
        // picked upgrade.
        m_pick.upgradeCard1.cardBtn.onClick.Invoke();
        PlayerLoopHost.RunFrame();

        Assert.False(m_pick.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, GameStateService.Instance.GetUpgradeStack(offered.upgradeIndex));
        Assert.Same(offered, m_hud.upgradesPool[0].myUpgrade);
        Assert.True(m_hud.upgradesPool[0].gameObject.activeSelf);
        Assert.False(m_hud.upgradesPool[1].gameObject.activeSelf);
        Assert.True(m_hud.tooltipObject.gameObject.activeSelf);
        Assert.Equal(offered.NameKey, TooltipKey(m_hud.tooltipObject));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DucklingYoshiEgg>());
        // The sound event's path is built from the picked card's tier, so this also checks which
        // tier the card reported.
        Assert.Contains("event:/Gameplay/Upgrades/Pick" + offered.tier + "TierCard", RuntimeManager.StartedEvents);
    }

    [Fact]
    public void EggLeftBehindLocksAtLevelEndAndAFollowingEggFadesNearEnemies()
    {
        BootToLevel();
        // One egg is placed five units to the left and is never touched; it stands for an egg left
        // behind. The other egg, one unit to the right, is touched and follows the player.
        WeaponPickUp left = Level.Egg(m_player.transform.position + Vector3.left * 5);
        WeaponPickUp follower = Level.Egg(m_player.transform.position + Vector3.right);
        PlayerLoopHost.RunFrame();
        Touch(m_player, follower.triggerCollider);

        // The static flag stands in for an enemy being close. The following egg's sprite alpha
        // moves to minAlpha, then back to maxAlpha on the next frame after the flag is cleared.
        Player.enemyNearPlayer = true;
        PlayerLoopHost.RunFrame();
        Assert.Equal(follower.eggWithLegs.minAlpha, follower.sprite.color.a);
        Player.enemyNearPlayer = false;
        PlayerLoopHost.RunFrame();
        Assert.Equal(follower.eggWithLegs.maxAlpha, follower.sprite.color.a);

        WeaponPickUp.levelCompleted = true;
        PlayerLoopHost.RunFrame();
        // At level end an egg that was never picked up locks: its lock object shows and its
        // rigidbody turns Static. The following egg does not lock.
        Assert.True(left.locked);
        Assert.True(left.lockObject.activeSelf);
        Assert.Equal(RigidbodyType2D.Static, left.rb.bodyType);
        Assert.False(follower.locked);
    }

    [Fact]
    public void SelectedCardShowsItsTooltipAndQueuedRequestsOpenInTurn()
    {
        BootToLevel();
        // Every upgrade is given one stack, so whatever card is offered is already owned. Picking
        // it must then raise its stack from 1 to 2.
        for (int i = 0; i < GameStateService.Instance.GetUpgradesCount(); i++)
        {
            GameStateService.Instance.SetUpgradeStack(i, 1);
        }

        // Two requests are queued before a frame runs. The first opens the screen, and the second
        // must reopen it right after the first pick, still paused.
        m_manager.RequestUpgrade(PickupTier.None);
        m_manager.RequestUpgrade(PickupTier.None);
        PlayerLoopHost.RunFrame();
        // Selecting a card through the EventSystem shows the HUD tooltip with that card's name
        // key; clearing the selection hides the tooltip again.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_pick.upgradeCard2.cardBtn.gameObject);
        Assert.True(m_hud.tooltipObject.gameObject.activeSelf);
        Assert.Equal(m_pick.upgradeCard2.myUpgrade.NameKey, TooltipKey(m_hud.tooltipObject));
        Assert.Equal(m_pick.upgradeCard2.myUpgrade.NameKey, m_pick.upgradeCard2.nameComp.m_Key);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        Assert.False(m_hud.tooltipObject.gameObject.activeSelf);

        Upgrade picked = m_pick.upgradeCard2.myUpgrade;
        // OnCardClick is called directly rather than through the button. Because the second
        // request is still queued, the screen stays open with a fresh pair and timeScale stays 0.
        m_pick.upgradeCard2.OnCardClick();

        Assert.Equal(2, GameStateService.Instance.GetUpgradeStack(picked.upgradeIndex));
        Assert.True(m_pick.gameObject.activeSelf);
        Assert.Equal(2, Offered().Count);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void CardsAreDrawnByTierWeight()
    {
        BootToLevel();
        m_manager.RequestUpgrade(PickupTier.None);
        Dictionary<UpgradeTier, int> drawn = Enum.GetValues<UpgradeTier>().ToDictionary(t => t, t => 0);
        // 200 rounds of two cards each give 400 counted draws. The first round counts the cards
        // from RequestUpgrade, and the cards from the last Rerroll are never counted.
        for (int i = 0; i < 200; i++)
        {
            drawn[m_pick.upgradeCard1.myUpgrade.tier]++;
            drawn[m_pick.upgradeCard2.myUpgrade.tier]++;
            m_manager.Rerroll();
        }

        // The bands are wide enough to pass with seed 7 while still requiring B to be the most
        // common tier and S the rarest.
        Assert.InRange(drawn[UpgradeTier.S], 10, 70);
        Assert.InRange(drawn[UpgradeTier.A], 80, 160);
        Assert.InRange(drawn[UpgradeTier.B], 200, 300);
    }

    [Fact]
    public void RerollSpendsAGamblerRollAndDrawsOtherCards()
    {
        // One Gambler Duck stack gives one reroll, so the roll counter reads "1" and the reroll
        // button is visible. After the reroll the counter reads "0" and the button is hidden.
        BootToLevel(() => GameStateService.Instance.SetUpgradeStack(Player.upgradeIdx_25_GamblerDuck, 1));
        m_manager.RequestUpgrade(PickupTier.None);
        PlayerLoopHost.RunFrames(2);
        Assert.Equal("1", m_pick.AmountRolls.text);
        Assert.True(m_pick.rerollButton.activeSelf);
        HashSet<Upgrade> before = Offered();

        m_pick.rerollBtn.GetComponent<Button>().onClick.Invoke();

        // No card from before the reroll may come back, and two distinct cards must still be
        // offered.
        Assert.Empty(before.Intersect(Offered()));
        Assert.Equal(2, Offered().Count);
        Assert.Equal("0", m_pick.AmountRolls.text);
        Assert.False(m_pick.rerollButton.activeSelf);
        Assert.Contains("event:/Gameplay/Upgrades/RerollUpgrade", RuntimeManager.StartedEvents);
    }

    [Fact]
    public void BossTierOffersTheWorldCardWhoseShardIsGivenAndImpossibleModeOffersOnlyIt()
    {
        BootToLevel();
        // The collection's world cards are replaced with the in-memory world-1 card, and one shard
        // is given up front so the state is part way to complete.
        UpgradeCollection.Instance.worldCards = new[] { WorldCard() };
        GameStateService.Instance.AddShardForID("world1");

        m_manager.RequestUpgrade(PickupTier.upgradeB1);
        PlayerLoopHost.RunFrame();
        Assert.True(m_pick.worldCard.gameObject.activeSelf);
        Assert.Equal(2, Offered().Count);
        // With one shard already held, the world card shows the piece at index 1.
        Assert.Same(UpgradeCollection.Instance.worldCards[0].itemCards[1].sprite, m_pick.worldCard.worldItemIcon.sprite);
        m_pick.worldCard.cardBtn.onClick.Invoke();
        // Picking the world card adds a shard (1 to 2) and no regular upgrade: the stacks of
        // indices 0 to 28 sum to 0, and no tooltip is left open.
        Assert.Equal(2, GameStateService.Instance.GetWorldItemStateWithID("world1").shards);
        Assert.Equal(0, Enumerable.Range(0, 29).Sum(GameStateService.Instance.GetUpgradeStack));
        Assert.False(m_hud.tooltipObject.gameObject.activeSelf);

        // In impossible mode a boss-tier request shows only the world card. None of the two
        // regular cards are active, and picking it brings the shards to 3.
        GameStateService.Instance.ImpossibleModeActive = true;
        m_manager.RequestUpgrade(PickupTier.upgradeB1);
        Assert.True(m_pick.worldCard.gameObject.activeSelf);
        Assert.Empty(Offered());
        m_pick.worldCard.OnCardClick();
        Assert.Equal(3, GameStateService.Instance.GetWorldItemStateWithID("world1").shards);

        // With three shards, another boss-tier request does not open the screen and the game keeps
        // running at timeScale 1.
        m_manager.RequestUpgrade(PickupTier.upgradeB1);
        Assert.False(m_pick.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void HudListsOwnedUpgradesWithStacksAndTheirTooltipAndADucklingPerStack()
    {
        BootToLevel(() =>
        {
            // Stacks of 2 and 1 are written before the level loads, so the HUD is built from the
            // save, and the three stacks produce three ducklings.
            GameStateService.Instance.SetUpgradeStack(Player.upgradeIdx_03_QuackAShield, 2);
            GameStateService.Instance.SetUpgradeStack(Player.upgradeIdx_07_GigaDuck, 1);
        });
        List<Upgrade> upgrades = UpgradeCollection.Instance.upgrades;

        Assert.Same(upgrades[3], m_hud.upgradesPool[0].myUpgrade);
        Assert.Equal("2", m_hud.upgradesPool[0].stacks.text);
        Assert.Same(upgrades[7], m_hud.upgradesPool[1].myUpgrade);
        // A stack of 1 leaves the counter text empty; only stacks above 1 show a number, such as
        // "2" in the first slot.
        Assert.Equal("", m_hud.upgradesPool[1].stacks.text);
        Assert.False(m_hud.upgradesPool[2].gameObject.activeSelf);
        // The slot's background sprite name is "A" for upgrade 3.
        Assert.Equal("A", m_hud.upgradesPool[0].background.sprite.name);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<DucklingYoshiEgg>().Length);

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_hud.upgradesPool[1].gameObject);
        Assert.True(m_hud.tooltipObject.gameObject.activeSelf);
        Assert.Equal(upgrades[7].NameKey, TooltipKey(m_hud.tooltipObject));
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        Assert.False(m_hud.tooltipObject.gameObject.activeSelf);

        // Adding an upgrade at run time fills the next free slot (index 2) and leaves the earlier
        // slots where they were.
        m_player.AddUpgrade(upgrades[12]);
        Assert.Same(upgrades[3], m_hud.upgradesPool[0].myUpgrade);
        Assert.Same(upgrades[12], m_hud.upgradesPool[2].myUpgrade);
        Assert.True(m_hud.upgradesPool[2].gameObject.activeSelf);
    }

    [Fact]
    public void ShopSellsADropForPointsRaisingThePriceAndTheDropRequestsAnUpgrade()
    {
        BootToLevel();
        // The shop finds the score through this tag, so the tag has to be set before the shop's
        // start-up frame.
        GameObject pointsObject = new GameObject("Points");
        pointsObject.tag = "pointsScriptObject";
        pointsObject.AddComponent<TextMeshProUGUI>();
        PointsScript points = pointsObject.AddComponent<PointsScript>();
        points.scoreValue = 200;
        Guck guck = new GameObject("Guck").AddComponent<Guck>();
        guck.price = 100;
        guck.priceText = Level.Child(guck.transform, "Price").AddComponent<TextMeshProUGUI>();
        guck.spawnPos = Level.Child(guck.transform, "SpawnPos");
        guck.buyingParticles = Level.Prefab("BuyingParticles");
        // The only drop is an egg with weight 1, so any purchase must spawn exactly that egg.
        guck.dropCollection = new[] { new DropData { prefab = Level.Egg(Vector3.zero, true).gameObject, probsWeight = 1 } };
        PlayerLoopHost.RunFrame();

        // Two touches in the same frame buy only once: the score goes from 200 to 100 and the
        // price from 100 to 150, shown as "150".
        Touch(guck, m_player);
        Touch(guck, m_player);
        PlayerLoopHost.RunFrame();
        Assert.Equal(100, points.scoreValue);
        Assert.Equal(150, guck.price);
        Assert.Equal("150", guck.priceText.text);
        WeaponPickUp drop = UnityEngine.Object.FindObjectsOfType<WeaponPickUp>().Single();

        // After 100 frames, with 100 points left against a price of 150, another touch buys
        // nothing: the score stays 100 and there is still only one drop.
        PlayerLoopHost.RunFrames(100);
        Touch(guck, m_player);
        Assert.Equal(100, points.scoreValue);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<WeaponPickUp>());

        Assert.True(drop.triggerCollider.enabled);
        // Touching the bought egg opens the pick screen with two cards, so a shop drop requests an
        // upgrade like a level egg does.
        Touch(m_player, drop);
        Assert.True(m_pick.gameObject.activeSelf);
        Assert.Equal(2, Offered().Count);
    }

    [Fact]
    public void CollectionScreenShowsUnlockedDucklingsAndTierProgress()
    {
        BootToLevel(() =>
        {
            // Each S-tier upgrade gets one stack before the level loads, which should make the S
            // tier complete on the collection screen.
            foreach (Upgrade upgrade in UpgradeCollection.Instance.upgrades.Where(u => u.tier == UpgradeTier.S))
            {
                GameStateService.Instance.IncreaseStacks(upgrade.upgradeIndex);
            }
        });
        GameObject screen = new GameObject("DucklingProgressView");
        // The screen stays inactive while its fields are wired and is only turned on once
        // everything is set, so its start-up code sees complete data.
        screen.SetActive(false);
        DucklingProgressView progress = screen.AddComponent<DucklingProgressView>();
        DucklingsPathContainer path = screen.AddComponent<DucklingsPathContainer>();
        path.nodes = new List<DucklingPathNode> { Level.Child(screen.transform, "Node").AddComponent<DucklingPathNode>() };
        // One path container with a single node serves all three tiers.
        progress.pathContainerA = progress.pathContainerB = progress.pathContainerS = path;
        List<DucklingNest> Nests(UpgradeTier _tier) => UpgradeCollection.Instance.upgrades.Where(u => u.tier == _tier).Select(u =>
        {
            DucklingNest nest = Level.Child(screen.transform, "Nest" + u.uniqueID).AddComponent<DucklingNest>();
            // Each nest starts with its active child hidden. Whether the screen turns it on is the
            // signal that the upgrade counts as unlocked.
            nest.activeGO = Level.Child(nest.transform, "Active", false);
            nest.inactiveGO = Level.Child(nest.transform, "Inactive");
            nest.animIdle = Level.Child(nest.activeGO.transform, "Idle").AddComponent<RendererSpriteAnimation>();
            nest.animFlying = Level.Child(nest.activeGO.transform, "Flying").AddComponent<RendererSpriteAnimation>();
            nest.animFlying.renderer = nest.animFlying.gameObject.AddComponent<SpriteRenderer>();
            nest.movablePivot = nest.activeGO.transform;
            return nest;
        }).ToList();
        progress.ducklingsA = Nests(UpgradeTier.A);
        progress.ducklingsB = Nests(UpgradeTier.B);
        progress.ducklingsS = Nests(UpgradeTier.S);
        DucklingTierView[] tiers = new[] { UpgradeTier.S, UpgradeTier.B }.Select(t =>
        {
            DucklingTierView view = Level.Child(screen.transform, "Tier" + t).AddComponent<DucklingTierView>();
            view.tier = t;
            view.progress = view.gameObject.AddComponent<TextMeshProUGUI>();
            view.filler = view.gameObject.AddComponent<Image>();
            view.OnTierComplete = new UnityEngine.Events.UnityEvent();
            return view;
        }).ToArray();
        int completed = 0;
        // S tier adds 1 and B tier adds 10, so the single total of 1 shows that S fired and B did
        // not.
        tiers[0].OnTierComplete.AddListener(() => completed++);
        tiers[1].OnTierComplete.AddListener(() => completed += 10);
        screen.SetActive(true);
        // 70 frames give the screen time to fill its views.
        PlayerLoopHost.RunFrames(70);

        Assert.Equal("7/7", tiers[0].progress.text);
        Assert.Equal("3/10", tiers[1].progress.text);
        // 3 of 10 gives a fill of 0.3, checked to three decimals.
        Assert.Equal(0.3f, tiers[1].filler.fillAmount, 3);
        Assert.Equal(1, completed);
        Assert.True(progress.ducklingsB[0].activeGO.activeSelf);
        // The first B nest's idle animation uses the first upgrade's duckling sprite at index 3 as
        // its second frame.
        Assert.Same(UpgradeCollection.Instance.upgrades[0].ducklingSprites[3], progress.ducklingsB[0].animIdle.sprites[1]);
        Assert.False(progress.ducklingsB[3].activeGO.activeSelf);
        // A locked nest's inactive child follows its own showInactiveDucklings setting.
        Assert.True(progress.ducklingsB[3].inactiveGO.activeSelf == progress.ducklingsB[3].showInactiveDucklings);
        Assert.True(progress.ducklingsS.All(n => n.activeGO.activeSelf));
        Assert.False(progress.ducklingsA[0].activeGO.activeSelf);
    }
}
