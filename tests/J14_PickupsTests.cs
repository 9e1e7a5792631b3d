/*
 * Covers pickups: one-use pickups (hearts, shields, pocket duck), world-item shards and boss
 * tokens, the world-item unlock cinematic, the pickup tracker and the respawning shield pickup.
 * Each test boots a level with a fixed random seed and builds its pickups from code inside
 * inactive GameObjects, so every field is set before the components start. Pickups are touched by
 * sending OnTriggerEnter2D with the player's collider, and the tests then assert on the saved game
 * state, the player flags, the view objects and the FMOD events and parameters that were recorded.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class J14_PickupsTests : GameTest
{
    private Player m_player;

    private void BootToLevel()
    {
        // The random seed is set before the level loads so anything drawn during the level repeats
        // from run to run.
        BootToMenu();
        UnityEngine.Random.InitState(7);
        m_player = Level.Load().Player;
    }

    private PickUpOneUse Pickup(string _name, PickUpOneUse.VisibilityMode _mode = PickUpOneUse.VisibilityMode.Both)
    {
        GameObject go = new GameObject(_name);
        // The object stays inactive while the component is configured; SetActive(true) at the end
        // starts it with mode, sprite and collider already assigned.
        go.SetActive(false);
        PickUpOneUse pickup = go.AddComponent<PickUpOneUse>();
        pickup.mySprite = Level.Sprite(Level.Child(go.transform, "Sprite"));
        pickup.myCollider = go.AddComponent<CircleCollider2D>();
        pickup.mode = _mode;
        pickup.interactableOnStart = true;
        // Fills the objectForSound field with the pickup's own GameObject.
        Scenes.Set(pickup, "objectForSound", go);
        go.SetActive(true);
        return pickup;
    }

    private PickUpOneUse WorldItemPickup(string _id, bool _shard)
    {
        PickUpOneUse pickup = Pickup(_shard ? "Shard" : "BossToken");
        // Exactly one of isShard and isBossToken is set, so each pickup counts as either a shard
        // or a boss token.
        pickup.worldItemData = new PickUpOneUse.WorldItemData { identifier = _id, isShard = _shard, isBossToken = !_shard };
        return pickup;
    }

    private void Touch(Component _pickup)
    {
        // The player's own collider is what every pickup receives in these tests.
        _pickup.gameObject.SendMessage("OnTriggerEnter2D", m_player.GetComponent<Collider2D>());
    }

    /// <summary>
    /// The world-1 item cinematic under the pause menu: three pieces flying into the item, the
    /// curtain elements, the flash and the tutorial video popup.
    /// </summary>
    private WorldItemViewController BuildWorldItemView()
    {
        GameObject root = new GameObject("WorldItemViewController_W1");
        // Inactive so the controller doesn't run until the game activates it, which the tests take
        // as the sign that the cinematic has started.
        root.SetActive(false);
        WorldItemViewController view = root.AddComponent<WorldItemViewController>();
        view.root = root;
        view.flash = Level.Child(root.transform, "Flash", false);
        view.spawnUnderCurtains = new[] { Level.Child(root.transform, "UnderCurtain", false) };
        view.complete = Level.Child(root.transform, "Complete", false).AddComponent<WorldItemCompleteView>();
        view.pieces = Enumerable.Range(0, 3).Select(i =>
        {
            WorldItemPieceView piece = Level.Child(root.transform, "Piece" + i).AddComponent<WorldItemPieceView>();
            // For i = 0, 1 and 2 this gives x = -2, 0 and 2 at height 3, above the complete view
            // that each piece is aimed at.
            piece.transform.localPosition = new Vector3(i * 2 - 2, 3, 0);
            Scenes.Set(piece, "m_target", view.complete.transform);
            return piece;
        }).ToArray();
        view.tutoStatKey = "tutoRiftSlasher";

        view.vPlayerPopup = Level.VideoPopup(root, "VideoPopup");

        // Registers the root under the world-1 item slot of the pause menu, so completing world 1
        // activates this root.
        UnityEngine.Object.FindObjectOfType<PauseMenu>().worldItemRiftSlasher = root;
        return view;
    }

    [Fact]
    public void LastShardAndBossTokenCompleteTheWorldItemWhoseCinematicPlaysAndReleasesTheGame()
    {
        BootToLevel();
        WorldItemViewController view = BuildWorldItemView();
        WorldItemsUI itemsUI = UnityEngine.Object.FindObjectOfType<WorldItemsUI>(true);
        // Two shards are given up front, so the shard pickup supplies the third and the boss token
        // completes the item.
        GameStateService.Instance.AddShardForID("world1");
        GameStateService.Instance.AddShardForID("world1");
        PickUpOneUse shard = WorldItemPickup("world1", true);
        PickUpOneUse token = WorldItemPickup("world1", false);
        PlayerLoopHost.RunFrame();

        Touch(shard);
        Assert.Equal(3, GameStateService.Instance.GetWorldItemStateWithID("world1").shards);
        // The third shard alone does not start the cinematic; only the boss token does.
        Assert.False(view.root.activeSelf);
        Touch(token);

        Assert.True(GameStateService.Instance.IsWorldItemCompleteForID("world1"));
        // The boss-token stat for world 1 goes to 1, and the view, the input block and the unlock
        // sound all begin on that same touch.
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_BOSSTOKENW1));
        Assert.True(view.root.activeSelf, Level.Errors());
        Assert.True(m_player.CinematicInputBlocked);
        Assert.Contains("event:/Gameplay/SFX/WorldItems/WorldItem_UnlockAnimation_RiftSlasher", RuntimeManager.StartedEvents);
        // timeScale reads 0 only after two frames, and after 16 frames the first piece has moved
        // down from its start height of 3.
        PlayerLoopHost.RunFrames(2);
        Assert.Equal(0f, Time.timeScale);
        PlayerLoopHost.RunFrames(14);
        // Set up once: the first piece is on its way while the curtain comes down.
        Assert.True(view.pieces[0].transform.localPosition.y < 2f);

        // The cinematic is allowed up to 600 frames to end. When it closes, the pieces are hidden,
        // the complete view is at scale 1.5, the flash is on, and time, input and the pause state
        // are restored.
        Assert.True(PlayerLoopHost.RunUntil(() => !view.root.activeSelf, 600), Level.Errors());
        Assert.All(view.pieces, p => Assert.False(p.gameObject.activeSelf));
        Assert.Equal(new Vector3(1.5f, 1.5f, 1f), view.complete.transform.localScale);
        Assert.True(view.flash.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(m_player.CinematicInputBlocked);
        Assert.False(PauseMenu.GameIsPaused);
        Assert.Equal(0f, RuntimeManager.GlobalParameters["PlayerDeadOrNot"]);
        PlayerLoopHost.RunFrames(15);
        // Unity's overloaded != treats a destroyed object as null, so this checks that both
        // pickups were destroyed within 15 frames.
        Assert.False(shard != null);
        Assert.False(token != null);
        // Opening the pause content refreshes WorldItemsUI; only the first entry (world 1) may
        // show as complete.
        m_player.PauseMenu.pauseMenuView.content.SetActive(true);
        Assert.True(itemsUI.m_worldItems[0].m_ItemCompleted.activeSelf);
        Assert.False(itemsUI.m_worldItems[0].m_ItemIncomplete.activeSelf);
        Assert.False(itemsUI.m_worldItems[1].m_ItemCompleted.activeSelf);
    }

    [Fact]
    public void HeartShieldAndPocketDuckPickupsGiveOnceAndThePocketDuckRunsOut()
    {
        BootToLevel();
        // The pocket-duck view is wired under the player with an empty array of rainbow
        // components.
        PocketDuckView view = Level.Child(m_player.transform, "PocketDuckView").AddComponent<PocketDuckView>();
        view.pocketDuckFilter = Level.Child(view.transform, "Filter", false);
        view.progressBar = Level.Child(view.transform, "Progress", false);
        view.rainbowComps = new RainbowColorChanger[0];
        view.defaultRenderer = Level.Sprite(Level.Child(view.transform, "Default"));
        view.duckRenderer = Level.Sprite(Level.Child(view.transform, "Duck"));
        view.slider = view.gameObject.AddComponent<Image>();
        Level.Child(m_player.transform, "PocketDuckSFX").AddComponent<PocketDuckSFX>();
        int lives = GameStateService.Instance.Lives;
        PickUpOneUse heart = Pickup("Heart");
        heart.heart = true;
        PickUpOneUse shield = Pickup("Shield");
        shield.shield = true;
        PickUpOneUse pocket = Pickup("PocketDuck");
        pocket.pocketDuck = true;
        PlayerLoopHost.RunFrame();

        Touch(heart);
        // The second touch of the same heart must not count, so lives rise by exactly one.
        Touch(heart);
        Touch(shield);
        Touch(pocket);

        Assert.Equal(lives + 1, GameStateService.Instance.Lives);
        Assert.True(m_player.shieldIsActive);
        Assert.True(GameStateService.Instance.Shield);
        Assert.True(m_player.pocketDuckComponent.IsActive);
        Assert.True(m_player.pocketDuckActive);
        Assert.True(view.pocketDuckFilter.activeSelf);
        // The invincibility parameter reads 0 while the pocket duck is active and 1 once it has
        // run out.
        Assert.Equal(0f, RuntimeManager.GlobalParameters["InvincibilityONOFF"]);
        PlayerLoopHost.RunFrames(30);
        Assert.False(heart != null);
        // After 30 frames the slider has drained part way but not below half, so the timer runs
        // down from a full bar.
        Assert.InRange(view.slider.fillAmount, 0.5f, 0.99f);

        // The pocket duck is allowed up to 600 frames to expire; when it does, the player flag,
        // the filter and the slider all reset.
        Assert.True(PlayerLoopHost.RunUntil(() => !m_player.pocketDuckComponent.IsActive, 60 * 10));
        Assert.False(m_player.pocketDuckActive);
        Assert.False(view.pocketDuckFilter.activeSelf);
        Assert.Equal(0f, view.slider.fillAmount);
        Assert.Equal(1f, RuntimeManager.GlobalParameters["InvincibilityONOFF"]);
    }

    [Fact]
    public void RainbowTintWithNoOtherColourKeepsItsColourAndTheGameRuns()
    {
        SpriteRenderer sprite = new GameObject("Rainbow").AddComponent<SpriteRenderer>();
        RainbowColorChanger rainbow = sprite.gameObject.AddComponent<RainbowColorChanger>();
        // Both tint colours match lastColor, so no different colour is available to pick.
        rainbow.TintColors = new System.Collections.Generic.List<Color> { Color.red, Color.red };
        rainbow.lastColor = Color.red;

        // The frames run on a worker task so that, if they never finish, Wait returns false after
        // five seconds and the test fails instead of hanging.
        Assert.True(System.Threading.Tasks.Task.Run(() => PlayerLoopHost.RunFrames(10)).Wait(5000));
        Assert.Equal(Color.red, sprite.color);
    }

    [Fact]
    public void PickupsShowInTheirTimeModeAndOnlyVisibleOnesAreCollected()
    {
        BootToLevel();
        PickUpOneUse both = Pickup("Both");
        both.heart = true;
        PickUpOneUse regular = Pickup("Regular", PickUpOneUse.VisibilityMode.Regular);
        PickUpOneUse slowmo = Pickup("Slowmo", PickUpOneUse.VisibilityMode.Slowmo);
        // The slow-motion pickup is not interactable at start, and it is a heart so that
        // collecting it shows up as a change in lives.
        slowmo.interactableOnStart = false;
        slowmo.heart = true;
        PlayerLoopHost.RunFrames(40);

        Assert.Equal(1f, both.mySprite.color.a);
        Assert.True(both.mySprite.enabled && both.myCollider.enabled);
        Assert.True(regular.mySprite.color.a >= 1f && regular.myCollider.enabled);
        // In normal time the slow-motion pickup is hidden and its collider is off, so the touch
        // below adds no life.
        Assert.False(slowmo.mySprite.enabled || slowmo.myCollider.enabled);
        int lives = GameStateService.Instance.Lives;
        Touch(slowmo);
        Assert.Equal(lives, GameStateService.Instance.Lives);

        InputAction slowDown = UnityEngine.Object.FindObjectOfType<PlayerInput>().actions.FindAction("SlowDownTime");
        slowDown.actionMap.Enable();
        // The action map has to be enabled before the SlowDownTime action can be triggered.
        Assert.True(slowDown.Trigger(InputActionPhase.Performed, 1f));
        Assert.True(m_player.IsUsingSlowMoPower);
        PlayerLoopHost.RunFrames(60);

        Assert.True(slowmo.mySprite.enabled && slowmo.myCollider.enabled);
        // Under slow motion the regular pickup fades, the slow-motion one appears, and the one
        // shown in both modes keeps alpha 1.
        Assert.True(regular.mySprite.color.a < 1f);
        Assert.Equal(1f, both.mySprite.color.a);
        Touch(slowmo);
        Assert.Equal(lives + 1, GameStateService.Instance.Lives);
    }

    [Fact]
    public void TrackerCountsRegisteredPickupsPerTierAndTheirCollectionOnce()
    {
        BootToLevel();
        int changes = 0;
        PickupTrackerService.Instance.OnTrackStateChanged += () => changes++;
        // Two pickups are given the upgradeB1 tier and the egg upgradeB2. The untracked pickup
        // subscribes too but has no tier set, and the tracker lists only three entries.
        PickUpOneUse[] tracked = Enumerable.Range(0, 2).Select(i =>
        {
            PickUpOneUse pickup = Pickup("Tracked" + i);
            pickup.PickupTier = PickupTier.upgradeB1;
            pickup.SelfSubscribe = pickup.ReportCollection = true;
            return pickup;
        }).ToArray();
        PickUpOneUse untracked = Pickup("Untracked");
        untracked.SelfSubscribe = untracked.ReportCollection = true;
        PickAnUpgradeUI pick = Level.Current.PickUI;
        WeaponPickUp egg = Level.Egg(m_player.transform.position);
        egg.PickupTier = PickupTier.upgradeB2;
        egg.SelfSubscribe = egg.ReportCollection = true;
        PlayerLoopHost.RunFrame();
        Assert.Equal(3, PickupTrackerService.Instance.GetStatus().Count);

        Touch(tracked[0]);
        Touch(untracked);
        // The egg's first PickUp happens before level end and is not counted as collected; only
        // the PickUp after levelCompleted is.
        egg.PickUp();
        WeaponPickUp.levelCompleted = true;
        PlayerLoopHost.RunFrames(30);
        egg.PickUp();

        Assert.Equal(new[] { true, false, true }, PickupTrackerService.Instance.GetStatus().Select(s => s.collected));
        Assert.Equal(new[] { PickupTier.upgradeB1, PickupTier.upgradeB1, PickupTier.upgradeB2 }, PickupTrackerService.Instance.GetStatus().Select(s => s.tier));
        // Two change events fire: the first tracked pickup and the egg's final pickup. The
        // untracked pickup causes none.
        Assert.Equal(2, changes);
        Assert.True(pick.gameObject.activeSelf);
    }

    [Fact]
    public void ShieldPickupShieldsThePlayerAndComesBackAfterItsCooldown()
    {
        BootToLevel();
        GameObject go = new GameObject("ShieldPickup");
        go.SetActive(false);
        // The tag is set before activation so the object carries it from its first frame.
        go.tag = TagsConstants.SHIELD_PICKUP_TAG;
        shieldPickUp pickup = go.AddComponent<shieldPickUp>();
        pickup.shieldVisuals = Level.Child(go.transform, "Visuals", false);
        go.AddComponent<CircleCollider2D>();
        pickup.cooldown = 2;
        go.SetActive(true);
        PlayerLoopHost.RunFrame();
        Assert.True(pickup.shieldVisuals.activeSelf);

        // The player is sent the collider that the pickup filled in itself, then the pickup is
        // touched, so both sides of the contact run.
        m_player.SendMessage("OnTriggerEnter2D", pickup.shieldCollider);
        Touch(pickup);

        Assert.True(m_player.shieldIsActive);
        Assert.False(pickup.shieldVisuals.activeSelf);
        Assert.False(pickup.shieldCollider.enabled);
        // The two-second cooldown ends between frame 115 and frame 125: the pickup is still hidden
        // after 115 frames and back, with its collider on, after 125.
        PlayerLoopHost.RunFrames(115);
        Assert.False(pickup.shieldVisuals.activeSelf);
        PlayerLoopHost.RunFrames(10);
        Assert.True(pickup.shieldVisuals.activeSelf);
        Assert.True(pickup.shieldCollider.enabled);
    }

    [Fact]
    public void ItemWithItsTutorialStatPlaysTheVideoUntilClosed()
    {
        BootToLevel();
        WorldItemViewController view = BuildWorldItemView();
        // With the tutorial stat set, activating the view plays the tutorial video instead of
        // showing the complete view, and keeps the game paused.
        GameStateService.Instance.SetStatWithID(view.tutoStatKey, 1);
        view.root.SetActive(true);

        Assert.True(PlayerLoopHost.RunUntil(() => view.vPlayerPopup.vPlayer.isPlaying, 600), Level.Errors());
        Assert.False(view.complete.gameObject.activeSelf);
        Assert.True(view.vPlayerPopup.context.activeSelf);
        Assert.Equal(Vector3.one, view.vPlayerPopup.animTutoIntro.transform.localScale);
        Assert.True(view.vPlayerPopup.pcControls.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        // Closing the popup stops the video, but the root stays active until it closes itself
        // within 60 frames and time and input are restored.
        view.vPlayerPopup.closeBtnGO.GetComponent<Button>().onClick.Invoke();
        Assert.False(view.vPlayerPopup.vPlayer.isPlaying);
        Assert.True(view.root.activeSelf);
        Assert.True(PlayerLoopHost.RunUntil(() => !view.root.activeSelf, 60));
        Assert.False(view.vPlayerPopup.context.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(m_player.CinematicInputBlocked);
    }

    [Fact]
    public void SpentShardsAndTokensStayAwayAndTheShardIconShowsTheCount()
    {
        BootToLevel();
        // World 1 is given all three shards and world 2 its boss token, so both pickups below are
        // already spent when they start.
        for (int i = 0; i < 3; i++)
        {
            GameStateService.Instance.AddShardForID("world1");
        }
        GameStateService.Instance.AddBossTokenForID("world2");
        GameStateService.Instance.AddShardForID("world2");
        GameObject blueEgg = Level.Prefab("BlueEgg");
        PickUpOneUse shard = WorldItemPickup("world1", true);
        // Fills the shard's blueEgg field with a prefab; on start the spent shard hides itself and
        // a clone is placed at its position (4, 2, 0).
        Scenes.Set(shard, "blueEgg", blueEgg);
        shard.transform.position = new Vector3(4, 2, 0);
        PickUpOneUse token = WorldItemPickup("world2", false);
        ShardIconSetter icon = new GameObject("ShardIcon").AddComponent<ShardIconSetter>();
        icon.worldItemKey = "world1";
        icon.spriteRenderer = Level.Sprite(icon.gameObject);
        // Sprites named shards1 to shards3; with three shards held, the icon shows the third one,
        // "shards3".
        icon.sprites = Enumerable.Range(1, 3).Select(i => Level.NewSprite("shards" + i)).ToArray();
        PlayerLoopHost.RunFrame();

        Assert.False(shard.gameObject.activeSelf);
        GameObject placed = GameObject.Find("BlueEgg(Clone)");
        Assert.Equal(new Vector3(4, 2, 0), placed.transform.position);
        Assert.False(token.gameObject.activeSelf);
        Assert.Equal("shards3", icon.spriteRenderer.sprite.name);
    }
}
