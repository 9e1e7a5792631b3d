/*
 * Plays the opening slides and the credits through their controllers in a booted program.
 * BuildOpening is registered as a scene hook for the opening scene. Each load of that scene
 * rebuilds three nodes, the text controller, the curtains and the input relay, and stores them in
 * fields the tests read. Main-button clicks go to MoveToNextNode, while cancel and pause both go
 * to Handle_OnSkipOpening through the input relay. Node entries and completions are counted in
 * m_entered and m_completed, and the opening's seen flag is read back from the save.
 */
using System.Collections.Generic;
using FMODUnity;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class J6_CinematicTests : GameTest
{
    /// <summary>
    /// Set by BuildOpening on each load of the opening; tests null it before reloading, so waits
    /// only pass once the new instance exists.
    /// </summary>
    private CinematicController m_cinematic;
    private Button m_mainButton;
    /// <summary>
    /// The index of each node whose OnNodeEnter fired, in firing order.
    /// </summary>
    private readonly List<int> m_entered = new List<int>();
    private int m_completed;

    /// <summary>
    /// The opening slides scene: three nodes (the last with two lines in the special format), the
    /// text box, the curtains and the input relay, wired as the inspector wires them.
    /// </summary>
    private void BuildOpening()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        cameraObject.AddComponent<Camera>();

        GameObject root = new GameObject("Cinematic");
        // The root stays inactive while everything is wired, so the controllers' startup code sees
        // every reference when SetActive(true) runs at the end.
        root.SetActive(false);
        m_cinematic = root.AddComponent<CinematicController>();
        m_cinematic.transitionDuration = 0.5f;
        m_cinematic.initOnStart = true;
        m_cinematic.vCamEntryPoint = Child(root, "VCamEntry");
        m_cinematic.vCamExitPoint = Child(root, "VCamExit");
        m_cinematic.curtainsIn = Child(root, "CurtainsIn");
        m_cinematic.curtainsOut = Child(root, "CurtainsOut");
        m_cinematic.OnCinematicComplete = new UnityEngine.Events.UnityEvent();
        m_cinematic.OnCinematicComplete.AddListener(() => m_completed++);

        CinematicTextController text = Child(root, "Text").AddComponent<CinematicTextController>();
        text.pivot = Child(text.gameObject, "Pivot");
        text.specialFormatColor = Color.yellow;
        text.dialog = Child(text.pivot, "Dialog").AddComponent<LocalizationComponent>();
        text.dialog.m_Text = text.dialog.gameObject.AddComponent<TextMeshProUGUI>();
        text.dialog.m_FontKey = LocalizationGlobals.FONT_NORMAL;

        m_cinematic.nodes = new List<CinematicNode>();
        m_cinematic.nodeData = new List<NodeData>();
        // The third node holds two keys and is the only one with useSpecialFormat. The first test
        // expects its text as italic yellow lines joined by a newline.
        string[][] keys = { new[] { "CIN_Opening_01" }, new[] { "CIN_Opening_02" }, new[] { "CIN_Opening_03", "CIN_Ending_03" } };
        for (int i = 0; i < keys.Length; i++)
        {
            CinematicNode node = Child(root, "Node" + i).AddComponent<CinematicNode>();
            node.vCam = Child(node.gameObject, "VCam");
            node.sRenderer = node.gameObject.AddComponent<SpriteRenderer>();
            node.emitter = node.gameObject.AddComponent<StudioEventEmitter>();
            node.OnNodeEnter = new UnityEngine.Events.UnityEvent();
            node.OnNodeEnter.AddListener(node.emitter.Play);
            // Copies the loop index, so each listener records its own node rather than the final
            // value of i.
            int index = i;
            node.OnNodeEnter.AddListener(() => m_entered.Add(index));
            m_cinematic.nodes.Add(node);
            m_cinematic.nodeData.Add(new NodeData
            {
                textKeys = keys[i],
                sfxEvent = EventReference.Find("event:/Slides/Opening_" + i),
                sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero),
                useSpecialFormat = i == 2,
            });
        }

        CinematicInputController input = Child(root, "Input").AddComponent<CinematicInputController>();
        input.mainButton = Child(input.gameObject, "MainButton");
        m_mainButton = input.mainButton.AddComponent<Button>();
        m_mainButton.onClick.AddListener(m_cinematic.MoveToNextNode);
        input.OnCancelPressed = new UnityEngine.Events.UnityEvent();
        input.OnCancelPressed.AddListener(m_cinematic.Handle_OnSkipOpening);
        input.OnPauseGamePressed = new UnityEngine.Events.UnityEvent();
        input.OnPauseGamePressed.AddListener(m_cinematic.Handle_OnSkipOpening);
        root.SetActive(true);
    }

    private static GameObject Child(GameObject _parent, string _name)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent.transform);
        return go;
    }

    private void OpenTheSlides()
    {
        BootToMenu();
        PlayerLoopHost.RegisterSceneHook(SceneConstants.SLIDES_OPENING, BuildOpening);
        GameObject.Find("PlayButton").GetComponent<Button>().onClick.Invoke();
        // Waits up to 300 frames after the Play press for the hook to have run and the text to
        // start typing, since the scene loads later.
        Assert.True(PlayerLoopHost.RunUntil(() => m_cinematic != null && m_cinematic.textController != null && m_cinematic.textController.IsDeploying, 300));
    }

    private string Dialog => m_cinematic.textController.dialog.m_Text.text;

    private void Click()
    {
        m_mainButton.onClick.Invoke();
        PlayerLoopHost.RunFrame();
    }

    private static void Press(string _action)
    {
        Object.FindObjectOfType<PlayerInput>().actions.FindAction(_action).Trigger(InputActionPhase.Performed);
        PlayerLoopHost.RunFrame();
    }

    [Fact]
    public void OpeningPlaysEveryNodeInOrderTypingItsTextThenCompletesOnce()
    {
        OpenTheSlides();
        Assert.Equal(SceneConstants.SLIDES_OPENING, SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { 0 }, m_entered);
        Assert.True(m_cinematic.nodes[0].vCam.activeSelf);
        Assert.Same(m_cinematic.nodeData[0].sprite, m_cinematic.nodes[0].sRenderer.sprite);
        Assert.Contains("event:/Slides/Opening_0", RuntimeManager.StartedEvents);
        PlayerLoopHost.RunFrames(5);
        // After five frames the dialog must be a non-empty strict prefix of the first line,
        // showing that it types out over time.
        Assert.True(Dialog.Length > 0 && Dialog.Length < "Time is breaking apart.".Length && "Time is breaking apart.".StartsWith(Dialog));

        // A click while typing completes the line at once. The next click moves to node 1, which
        // must be entered within 60 frames, and turns off node 0's camera.
        Click();
        Assert.Equal("Time is breaking apart.", Dialog);
        Click();
        Assert.True(PlayerLoopHost.RunUntil(() => m_entered.Count == 2, 60));
        Assert.False(m_cinematic.nodes[0].vCam.activeSelf);
        PlayerLoopHost.RunFrames(60);
        Assert.Equal("Only one duck can mend it.", Dialog);
        Click();
        PlayerLoopHost.RunFrames(120);
        Assert.Equal("Find the time machine. Save the ducks!\nTHE END.", Dialog);
        Assert.Equal(FontStyles.Italic, m_cinematic.textController.dialog.m_Text.fontStyle);
        Assert.Equal(Color.yellow, m_cinematic.textController.dialog.m_Text.color);

        // A click on the finished last node raises the out curtains and hides the text pivot. A
        // later click and 140 frames enter no further node, and completion fires exactly once.
        Click();
        Assert.True(m_cinematic.curtainsOut.activeSelf);
        Assert.False(m_cinematic.textController.pivot.activeSelf);
        PlayerLoopHost.RunFrames(70);
        Click();
        PlayerLoopHost.RunFrames(70);
        Assert.Equal(new[] { 0, 1, 2 }, m_entered);
        Assert.Equal(1, m_completed);
    }

    [Fact]
    public void SkipAdvancesLikeAClickWhileTheOpeningIsUnseen()
    {
        OpenTheSlides();

        // On an unseen opening, Cancel acts like a click and completes the typing line. Pause then
        // advances to node 1, and nothing completes.
        Press(PlayerInputUpdater.CANCEL_ACTION);
        Assert.Equal("Time is breaking apart.", Dialog);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        PlayerLoopHost.RunFrames(60);

        Assert.Equal(new[] { 0, 1 }, m_entered);
        Assert.Equal(0, m_completed);
    }

    [Fact]
    public void AWatchedOpeningIsSavedAsSeenAndItsNextSkipEndsItAtOnceAndOnlyOnce()
    {
        OpenTheSlides();
        // Clicks once per frame, for up to 3000 frames, until completion; the save must then flag
        // the opening as seen.
        Assert.True(PlayerLoopHost.RunUntil(() => { m_mainButton.onClick.Invoke(); return m_completed == 1; }, 3000));
        Assert.True(GameSave.SaveService.LoadGameState().seenCinematicOpening);
        // Cleared before reloading, so the wait below matches only the new controller and its
        // first node entry.
        m_cinematic = null;
        m_entered.Clear();
        m_completed = 0;
        SceneManager.LoadScene(SceneConstants.SLIDES_OPENING);
        Assert.True(PlayerLoopHost.RunUntil(() => m_cinematic != null && m_entered.Count == 1, 300));

        // On a seen opening, Cancel goes straight to the out curtains. The following Pause, click
        // and frames enter no other node, and completion still fires once.
        Press(PlayerInputUpdater.CANCEL_ACTION);
        Assert.True(m_cinematic.curtainsOut.activeSelf);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        PlayerLoopHost.RunFrames(70);
        Click();
        PlayerLoopHost.RunFrames(70);

        Assert.Equal(new[] { 0 }, m_entered);
        Assert.Equal(1, m_completed);
    }

    [Fact]
    public void CreditsIgnoreClicksDuringTheSkipDelayThenCurtainsEndThem()
    {
        BootToMenu();
        CinematicCreditsController credits = null;
        PlayerLoopHost.RegisterSceneHook(SceneConstants.SPECIAL_CREDITS, () =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject root = new GameObject("Credits");
            root.SetActive(false);
            credits = root.AddComponent<CinematicCreditsController>();
            credits.curtainsRoot = Child(root, "Curtains");
            credits.curtainsRoot.SetActive(false);
            credits.OnCinematicComplete = new UnityEngine.Events.UnityEvent();
            credits.OnCinematicComplete.AddListener(() => SceneManager.LoadScene(SceneConstants.SPECIAL_MENU));
            CinematicInputController input = Child(root, "Input").AddComponent<CinematicInputController>();
            input.mainButton = Child(input.gameObject, "MainButton");
            input.mainButton.AddComponent<Button>().onClick.AddListener(credits.Handle_OnInputClicked);
            root.SetActive(true);
        });
        GameObject.Find("SettingsButton").GetComponent<Button>().onClick.Invoke();
        PlayerLoopHost.RunFrame();
        GameObject.Find("CreditsButton").GetComponent<Button>().onClick.Invoke();
        PlayerLoopHost.RunFrames(2);
        Assert.Equal(SceneConstants.SPECIAL_CREDITS, SceneManager.GetActiveScene().name);

        Button main = GameObject.Find("MainButton").GetComponent<Button>();
        // A click right after the credits load is ignored and leaves the curtains off. After 3 *
        // 60 frames, a click shows them.
        main.onClick.Invoke();
        Assert.False(credits.curtainsRoot.activeSelf);
        PlayerLoopHost.RunFrames(3 * 60);
        main.onClick.Invoke();
        Assert.True(credits.curtainsRoot.activeSelf);

        // The curtain animation's end is called directly; the completion listener added in the
        // hook then loads the menu.
        credits.Handle_OnCurtainsAnimComplete();
        PlayerLoopHost.RunFrame();
        Assert.Equal(SceneConstants.SPECIAL_MENU, SceneManager.GetActiveScene().name);
    }
}
