/*
 * Tests drive the cheat-only QA popup the way a player would, by invoking the onClick events of
 * buttons that BootToLevelWithQA builds and wires by hand, then check game state, HUD and spawned
 * objects. Every test starts from that helper. It loads a level, turns cheats on and leaves the QA
 * root active after three frames. The shared fields for player, HUD, QA button, popup and Back
 * button are filled only by that helper, so each test must call it first.
 */
using System;
using System.Linq;
using Scripts.QA;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class J23_QAToolsTests : GameTest
{
    private Player m_player;
    private CanvasUpgradeHUD m_hud;
    private QAToolButton m_qaButton;
    private QAToolPopup m_popup;
    /// <summary>
    /// The popup's Back button, wired to Handle_BackClick; the tests use it both to return to the
    /// main page and, from the main page, to close the popup.
    /// </summary>
    private Button m_back;

    /// <summary>
    /// A level with cheats on and the QA button with its popup: the main page, a page per world,
    /// the upgrades page (one button per upgrade) and the in-game page, each button wired as the
    /// scene wires it.
    /// </summary>
    private void BootToLevelWithQA()
    {
        BootToMenu();
        // A fixed seed makes any draw from UnityEngine.Random during setup and the tests repeat
        // from run to run.
        UnityEngine.Random.InitState(7);
        // Cheats are on before the QA root is enabled; the second test shows that enabling the
        // root with cheats off hides the QA button.
        TimeMachine.cheatsEnabled = true;
        Level level = Level.Load();
        (m_player, m_hud) = (level.Player, level.Hud);

        GameObject qa = new GameObject("QA");
        // The root stays inactive while components and references are added, so their enable logic
        // runs only at the end of this helper, when every field is set.
        qa.SetActive(false);
        m_qaButton = qa.AddComponent<QAToolButton>();
        m_qaButton.m_Button = Level.Child(qa.transform, "QAButton");
        m_qaButton.m_Button.AddComponent<Button>().onClick.AddListener(m_qaButton.Handle_OnClick);
        m_qaButton.m_PopupGo = Level.Child(qa.transform, "Popup");
        m_popup = m_qaButton.m_PopupGo.AddComponent<QAToolPopup>();
        m_back = Button(m_popup.transform, "Back", m_popup.Handle_BackClick);

        // Every page is built with false here, so each starts hidden and the popup decides which
        // one to show.
        GameObject main = Level.Child(m_popup.transform, "Main", false);
        QAToolContextMain contextMain = main.AddComponent<QAToolContextMain>();
        // World w gets index w - 1. No listener is passed for any main-page button, yet the tests
        // still expect these clicks to switch pages.
        contextMain.worldButtons = Enumerable.Range(1, 3).Select(w => Button(main.transform, "World" + w, null)).ToArray();
        contextMain.upgradesButton = Button(main.transform, "Upgrades", null);
        contextMain.ingameButton = Button(main.transform, "Ingame", null);
        contextMain.labSceneButton = Button(main.transform, "Lab", null);
        contextMain.endingSceneButton = Button(main.transform, "Ending", null);
        contextMain.sEndingSceneButton = Button(main.transform, "SecretEnding", null);
        m_popup.contextMain = main;

        m_popup.contextWorlds = Enumerable.Range(1, 3).Select(w =>
        {
            GameObject page = Level.Child(m_popup.transform, "World" + w, false);
            QAToolContextWorldLevels levels = page.AddComponent<QAToolContextWorldLevels>();
            levels.world = w;
            levels.preview = page.AddComponent<Image>();
            levels.defaultSprite = Level.NewSprite("NoPreview");
            // Each world page gets the same two entries, phase 1 level 2 and a boss entry with
            // level -1. The third test expects the world 2 entry to load Level_world2_phase1_2, so
            // the scene follows the page's world and not the assetName text.
            levels.buttons = new[] { (1, 2, "Level_world1_phase1_2"), (0, -1, "Level_world1_BOSS") }.Select(l =>
            {
                QAToolLevelButton level = Level.Child(page.transform, l.Item3).AddComponent<QAToolLevelButton>();
                level.phase = l.Item1;
                level.level = l.Item2;
                level.assetName = l.Item3;
                level.gameObject.AddComponent<Button>().onClick.AddListener(level.Handle_OnClick);
                return level;
            }).ToList();
            return page;
        }).ToArray();

        GameObject upgradesPage = Level.Child(m_popup.transform, "Upgrades", false);
        QAToolContextUpgrades upgrades = upgradesPage.AddComponent<QAToolContextUpgrades>();
        upgrades.icon = upgradesPage.AddComponent<Image>();
        upgrades.background = Level.Child(upgradesPage.transform, "Background").AddComponent<Image>();
        upgrades.header = Level.Text(upgradesPage, "Header");
        upgrades.description = Level.Text(upgradesPage, "Description");
        // One red entry per UpgradeTier value, so a lookup by tier finds an entry for every tier.
        upgrades.tierData = Enum.GetValues<UpgradeTier>().Select(t => new QAToolContextUpgrades.TierData { tier = t, color = Color.red }).ToArray();
        // One button per upgrade in collection order, so upgrades[i] belongs to collection upgrade
        // i; the first test relies on this when it indexes with upgradeIdx_07_GigaDuck.
        upgrades.upgrades = UpgradeCollection.Instance.upgrades.Select(u =>
        {
            QAToolUpgradeButton button = Level.Child(upgradesPage.transform, "Upgrade" + u.uniqueID).AddComponent<QAToolUpgradeButton>();
            button.icon = button.gameObject.AddComponent<Image>();
            button.background = Level.Child(button.transform, "Background").AddComponent<Image>();
            button.stacks = Level.Child(button.transform, "Stacks").AddComponent<TextMeshProUGUI>();
            button.tierElements = Enum.GetValues<UpgradeTier>().Select(t => new TierElement { tier = t, sprite = Level.NewSprite(t.ToString()) }).ToArray();
            button.gameObject.AddComponent<Button>().onClick.AddListener(button.Handle_OnClick);
            return button;
        }).ToList();
        m_popup.contextUpgrades = upgradesPage;

        m_popup.contextIngame = BuildIngamePage().gameObject;
        qa.SetActive(true);
        // Frames are run so the now-active components have started before any test acts.
        PlayerLoopHost.RunFrames(3);
    }

    /// <summary>
    /// A null _onClick leaves onClick empty, for components that hook up their own buttons.
    /// </summary>
    private static Button Button(Transform _parent, string _name, UnityEngine.Events.UnityAction _onClick)
    {
        Button button = Level.Child(_parent, _name).AddComponent<Button>();
        if (_onClick != null)
        {
            button.onClick.AddListener(_onClick);
        }
        return button;
    }

    private QAToolIngame BuildIngamePage()
    {
        QAToolIngame page = Level.Child(m_popup.transform, "Ingame", false).AddComponent<QAToolIngame>();
        Transform t = page.transform;
        page.shieldOn = Level.Child(t, "ShieldOn");
        page.shieldOff = Level.Child(t, "ShieldOff");
        page.energyOn = Level.Child(t, "EnergyOn");
        page.energyOff = Level.Child(t, "EnergyOff");
        page.immortalOn = Level.Child(t, "ImmortalOn");
        page.immortalOff = Level.Child(t, "ImmortalOff");
        page.pocketOn = Level.Child(t, "PocketOn");
        page.pocketOff = Level.Child(t, "PocketOff");
        page.world1On = Level.Child(t, "World1On");
        page.world1Off = Level.Child(t, "World1Off");
        page.world1Btn = Button(t, "World1Button", page.Handle_OnWorldItem1Click);
        page.world2On = Level.Child(t, "World2On");
        page.world2Off = Level.Child(t, "World2Off");
        page.world2Btn = Button(t, "World2Button", page.Handle_OnWorldItem2Click);
        page.world3On = Level.Child(t, "World3On");
        page.world3Off = Level.Child(t, "World3Off");
        page.world3Btn = Button(t, "World3Button", page.Handle_OnWorldItem3Click);
        page.hpCount = Level.Child(t, "HP").AddComponent<TextMeshProUGUI>();
        page.energyCount = Level.Child(t, "Energy").AddComponent<TextMeshProUGUI>();
        page.prefabDiscoFlower = Level.Prefab("DiscoFlower");
        // The disco flower keeps the converter's default quark type, while the wash flower's is
        // set to Rubber through Scenes.Set, which also fills megaExplosion and megaDuck by name.
        page.prefabDiscoFlower.AddComponent<DuckConverter>();
        page.prefabWashFlower = Level.Prefab("WashFlower");
        Scenes.Set(page.prefabWashFlower.AddComponent<DuckConverter>(), "quarkType", Duck.QuarkType.Rubber);
        Scenes.Set(page, "megaExplosion", Level.Prefab("MegaExplosion"));
        Scenes.Set(page, "megaDuck", Level.Prefab("MegaDuck"));
        // World 1 has two parts. The last test finds W1Token(Clone) three units above the player
        // after the world 1 button is clicked.
        page.worldItem1Parts = new[] { Level.Prefab("W1Shard"), Level.Prefab("W1Token") };
        page.worldItem2Parts = new[] { Level.Prefab("W2Shard") };
        page.worldItem3Parts = new[] { Level.Prefab("W3Shard") };
        page.kronoShardW1 = Level.Prefab("KronoShard");
        return page;
    }

    /// <summary>
    /// Counts spawned copies by Unity's "(Clone)" suffix. FindObjectsOfType skips inactive objects,
    /// so hidden clones are not counted.
    /// </summary>
    private static int Count(string _name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Count(x => x.name == _name + "(Clone)");
    }

    [Fact]
    public void UpgradeAddedThroughItsQAButtonIsInTheStateAndTheHud()
    {
        BootToLevelWithQA();
        Assert.True(m_qaButton.m_Button.activeSelf);
        Assert.False(m_popup.gameObject.activeSelf);

        // Opening the popup shows the in-game page first, and Back from there leads to the main
        // page.
        m_qaButton.m_Button.GetComponent<Button>().onClick.Invoke();
        Assert.True(m_popup.contextIngame.activeSelf);
        m_back.onClick.Invoke();
        Assert.True(m_popup.contextMain.activeSelf);
        PlayerLoopHost.RunFrame();
        m_popup.contextMain.GetComponent<QAToolContextMain>().upgradesButton.onClick.Invoke();
        Assert.True(m_popup.contextUpgrades.activeSelf);
        PlayerLoopHost.RunFrame();
        QAToolUpgradeButton giga = m_popup.contextUpgrades.GetComponent<QAToolContextUpgrades>().upgrades[Player.upgradeIdx_07_GigaDuck];
        // Two clicks give two stacks, shown as "2" on the button.
        giga.GetComponent<Button>().onClick.Invoke();
        giga.GetComponent<Button>().onClick.Invoke();

        Assert.Equal(2, GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_07_GigaDuck));
        Assert.Equal("2", giga.stacks.text);
        // The HUD slot stays hidden while the popup is open. It is expected to show GigaDuck only
        // after Back.
        Assert.False(m_hud.upgradesPool[0].gameObject.activeSelf);
        m_back.onClick.Invoke();
        Assert.True(m_popup.contextMain.activeSelf);
        Assert.Same(UpgradeCollection.Instance.upgrades[Player.upgradeIdx_07_GigaDuck], m_hud.upgradesPool[0].myUpgrade);
        Assert.True(m_hud.upgradesPool[0].gameObject.activeSelf);

        m_popup.contextMain.GetComponent<QAToolContextMain>().upgradesButton.onClick.Invoke();
        // Remove clears all stacks at once, 2 to 0, and a zero stack is shown as "-".
        giga.Handle_OnRemove();
        Assert.Equal(0, GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_07_GigaDuck));
        Assert.Equal("-", giga.stacks.text);
        // Closing the popup by deactivating it, not by Back, still hides the now empty HUD slot.
        m_qaButton.m_PopupGo.SetActive(false);
        Assert.False(m_hud.upgradesPool[0].gameObject.activeSelf);
    }

    [Fact]
    public void PopupShowsOnlyWithCheatsAndSwitchesPagesWithoutTouchingThePlayer()
    {
        BootToLevelWithQA();
        TimeMachine.cheatsEnabled = false;
        // Toggling the root re-runs its enable logic, which hides the button while cheats are off.
        m_qaButton.gameObject.SetActive(false);
        m_qaButton.gameObject.SetActive(true);
        Assert.False(m_qaButton.m_Button.activeSelf);
        TimeMachine.cheatsEnabled = true;
        m_qaButton.m_Button.GetComponent<Button>().onClick.Invoke();
        m_back.onClick.Invoke();
        PlayerLoopHost.RunFrame();
        // Zero fuel is a marker: switching pages must leave it as it is, which is checked after
        // the loop.
        m_player.fuelState.currentFuel = 0;

        foreach (int world in new[] { 1, 2, 3 })
        {
            m_popup.contextMain.GetComponent<QAToolContextMain>().worldButtons[world - 1].onClick.Invoke();
            // Only the clicked world's page is active; for world 2 the expected sequence is false,
            // true, false.
            Assert.Equal(new[] { world == 1, world == 2, world == 3 }, m_popup.contextWorlds.Select(w => w.activeSelf));
            Assert.False(m_popup.contextMain.activeSelf || m_popup.contextUpgrades.activeSelf || m_popup.contextIngame.activeSelf);
            m_back.onClick.Invoke();
            Assert.True(m_popup.contextMain.activeSelf);
            Assert.All(m_popup.contextWorlds, w => Assert.False(w.activeSelf));
        }
        // The popup is hidden directly while world 2 is open; reopening must still start on the
        // in-game page.
        m_popup.contextMain.GetComponent<QAToolContextMain>().worldButtons[1].onClick.Invoke();
        m_qaButton.m_PopupGo.SetActive(false);

        Assert.Equal(0, m_player.fuelState.currentFuel);
        m_qaButton.m_Button.GetComponent<Button>().onClick.Invoke();
        Assert.True(m_popup.contextIngame.activeSelf);
        m_back.onClick.Invoke();
        // The first Back goes to the main page, and the second, from the main page, closes the
        // popup.
        m_back.onClick.Invoke();
        Assert.False(m_popup.gameObject.activeSelf);
    }

    [Fact]
    public void LevelAndSceneButtonsResumeAndLoadTheirScene()
    {
        BootToLevelWithQA();
        // Added in this test only, before the level button click that loads a scene.
        new GameObject("ScreenCaptureService").AddComponent<ScreenCaptureService>();
        m_qaButton.m_Button.GetComponent<Button>().onClick.Invoke();
        m_back.onClick.Invoke();
        PlayerLoopHost.RunFrame();
        m_popup.contextMain.GetComponent<QAToolContextMain>().worldButtons[1].onClick.Invoke();
        PlayerLoopHost.RunFrame();
        QAToolContextWorldLevels page = m_popup.contextWorlds[1].GetComponent<QAToolContextWorldLevels>();
        // With the preview cleared, hovering the boss entry is expected to put defaultSprite in
        // the preview.
        page.preview.sprite = null;
        page.buttons[1].OnPointerEnter(null);
        Assert.Same(page.defaultSprite, page.preview.sprite);
        // Pause state is set by hand so the click can be shown to undo it: time scale back to 1,
        // flag cleared, pause view hidden.
        m_player.PauseMenu.pauseMenuView.content.SetActive(true);
        Time.timeScale = 0f;
        PauseMenu.GameIsPaused = true;

        page.buttons[0].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PauseMenu.GameIsPaused);
        Assert.False(m_player.PauseMenu.pauseMenuView.content.activeSelf);
        // The page's world, 2, is stored at once, while the new scene becomes active only after
        // one more frame.
        Assert.Equal(2, JourneyProgressionService.Instance.WorldIdentifier);
        PlayerLoopHost.RunFrame();
        Assert.Equal("Level_world2_phase1_2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void IngameButtonsChangeTheStateTheyName()
    {
        BootToLevelWithQA();
        WorldItemsUI itemsUI = UnityEngine.Object.FindObjectOfType<WorldItemsUI>();
        // World 1 holds 3 shards and a token, so world1On starts shown and its button has items to
        // take away.
        GameStateService.Instance.GetWorldItemStateWithID("world1").shards = 3;
        GameStateService.Instance.GetWorldItemStateWithID("world1").bossToken = 1;
        m_qaButton.m_Button.GetComponent<Button>().onClick.Invoke();
        PlayerLoopHost.RunFrame();
        QAToolIngame page = m_popup.contextIngame.GetComponent<QAToolIngame>();
        int lives = GameStateService.Instance.Lives;
        float maxFuel = m_player.fuelState.maxFuel;

        page.Handle_OnShieldClick();
        Assert.True(m_player.shieldIsActive && page.shieldOn.activeSelf && !page.shieldOff.activeSelf);
        page.Handle_OnShieldClick();
        Assert.False(m_player.shieldIsActive || page.shieldOn.activeSelf);
        // Expected fuel goes from full to 0. After the plus click the counter reads "10", the next
        // click gives 0 again, and the one after refills to maxFuel.
        page.Handle_OnEnergyClick();
        Assert.Equal(0, m_player.fuelState.currentFuel);
        Assert.True(page.energyOff.activeSelf);
        page.Handle_OnEnergyPlusClick();
        Assert.Equal("10", page.energyCount.text);
        page.Handle_OnEnergyClick();
        Assert.Equal(0, m_player.fuelState.currentFuel);
        page.Handle_OnEnergyClick();
        Assert.Equal(maxFuel, m_player.fuelState.currentFuel);
        page.Handle_OnHPPlusClick();
        Assert.Equal(lives + 1, GameStateService.Instance.Lives);
        // Lives are shown with two digits, for example 4 as "04".
        Assert.Equal((lives + 1).ToString("00"), page.hpCount.text);
        // lives + 2 clicks from lives + 1 would end at -1 (with 3 lives: 4, then five clicks), but
        // the count stops at 1.
        for (int i = 0; i < lives + 2; i++)
        {
            page.Handle_OnHPMinusClick();
        }
        Assert.Equal(1, GameStateService.Instance.Lives);
        page.Handle_OnPocketDuckClick();
        Assert.True(m_player.pocketDuckComponent.IsActive && page.pocketOn.activeSelf);
        page.Handle_OnImmortalClick();
        Assert.True(m_player.godMode && page.immortalOn.activeSelf);

        Assert.True(page.world1On.activeSelf);
        // The click zeroes shards and token, hides world1On, disables the button and places the
        // world 1 parts near the player.
        page.world1Btn.onClick.Invoke();
        Assert.Equal(0, GameStateService.Instance.GetWorldItemStateWithID("world1").shards);
        Assert.Equal(0, GameStateService.Instance.GetWorldItemStateWithID("world1").bossToken);
        Assert.False(page.world1On.activeSelf);
        Assert.False(page.world1Btn.interactable);
        Assert.Equal(m_player.transform.position + Vector3.up * 3f, GameObject.Find("W1Token(Clone)").transform.position);
        page.Handle_OnMegaExplosionClick();
        // One click spawns 40 MegaDuck copies and one MegaExplosion.
        Assert.Equal(40, Count("MegaDuck"));
        Assert.Equal(1, Count("MegaExplosion"));
        // Each flower kind ends with a single active copy. After the player moves 5 units right,
        // the second disco click leaves the one disco flower at the new position plus
        // flowerOffest.
        page.Handle_OnDiscoFlowerClick();
        page.Handle_OnWashFlowerClick();
        m_player.transform.position += Vector3.right * 5;
        page.Handle_OnDiscoFlowerClick();
        Assert.Equal(1, Count("DiscoFlower"));
        Assert.Equal(m_player.transform.position + page.flowerOffest, GameObject.Find("DiscoFlower(Clone)").transform.position);
        Assert.Equal(1, Count("WashFlower"));

        // Reopening the popup makes the world 1 button clickable again even though the world 1
        // items are gone.
        m_popup.gameObject.SetActive(false);
        m_popup.gameObject.SetActive(true);
        Assert.True(page.world1Btn.interactable);
    }
}
