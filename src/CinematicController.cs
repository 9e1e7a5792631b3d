/*
 * Steps through a slide cinematic made of CinematicNode objects, each paired by index with a
 * NodeData entry for its sprite, text keys and sound. Initialize activates the entry camera and
 * the curtains, and after introDelay it enters the first node. Each later MoveToNextNode leaves
 * the current node and enters the next one, and the callbacks clear transitioning and show that
 * node's text. Input during a transition or while text is deploying finishes that step instead of
 * advancing. After the last node, or on a skip of an already seen cinematic, the scene's seen flag
 * is saved and OnCinematicComplete fires after exitDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class CinematicController : MonoBehaviour
{
    public List<CinematicNode> nodes;
    
    public float transitionDuration;

    public GameObject vCamEntryPoint;
    public GameObject vCamExitPoint;

    public CinematicTextController textController;

    public List<NodeData> nodeData;

    public GameObject curtainsIn;
    public GameObject curtainsOut;

    public float exitDelay = 1;

    public float introDelay = 1;

    public bool initOnStart;

    [Header("Events")]
    public UnityEvent OnCinematicComplete;

    private Camera mainCam;
    private int curNode;

    private bool initialized;

    private bool transitioning;

    private bool complete;

    void Start() {
        if (textController == null)
        {
            textController = GetComponentInChildren<CinematicTextController>();
        }

        // nodeData needs at least as many entries as nodes. Each node gets its index here, and
        // that index comes back through the callbacks.
        for (int i = 0; i < nodes.Count; ++i)
        {
            nodes[i].Initialize(i, transitionDuration, nodeData[i].sfxEvent);
        }

        mainCam = Camera.main;

        if (initOnStart)
        {
            Initialize();
        }
    }

    [EditorUtils.Button]
    public void Initialize() {
        vCamEntryPoint.SetActive(true);
        vCamExitPoint.SetActive(false);

        // -1 means no node has been entered yet, so the first MoveToNextNode enters node 0.
        curNode = -1;
        complete = false;
        textController.SetVisible(false);

        for (int i = 0; i < nodes.Count; ++i)
        {
            nodes[i].SetSprite(nodeData[i].sprite);
        }

        initialized = true;

        StartCoroutine(InitProtocol());
    }

    IEnumerator InitProtocol()
    {
        curtainsIn.SetActive(true);

        yield return new WaitForSeconds(introDelay);

        initialized = true;

        MoveToNextNode();
    }

    [EditorUtils.Button]
    public void MoveToNextNode() {
        if (!initialized || complete)
        {
            return;
        }

        // A press during a transition forces the current node's entry to finish instead of
        // starting another step.
        if (transitioning)
        {
            nodes[curNode].ForceEntry(mainCam);
            return;
        }

        // A press while text is still typing shows the full text instead of advancing.
        if (textController.IsDeploying)
        {
            textController.ForceFullDeployment();
            return;
        }

        transitioning = true;

        if (curNode == -1)
        {
            curNode++;
            nodes[curNode].ExecuteEntry(Handle_OnEntryComplete);
            vCamEntryPoint.SetActive(false);
        }
        else if (curNode == (nodes.Count - 1))
        {
            nodes[curNode].ExecuteLeaving(Handle_OnCinematicComplete);
        }
        else
        {
            // The post-increment leaves node curNode and already points curNode at the next node.
            // For example, at 1 it leaves node 1, curNode becomes 2, and the leaving callback
            // enters node 2.
            nodes[curNode++].ExecuteLeaving(Handle_OnInternalNodeLeavingComplete);
        }
    }

    /// <summary>
    /// On a first viewing a skip acts as a normal advance. Once the cinematic has been seen, it
    /// ends at once; the -1 index is not read.
    /// </summary>
    public void Handle_OnSkipOpening()
    {
        if (!GameStateService.Instance.GameState.seenCinematicOpening) {
            MoveToNextNode();
        } else {
            Handle_OnCinematicComplete(-1);
        }
    }

    public void Handle_OnSkipEnding() {
        if (!GameStateService.Instance.GameState.seenCinematicEnding) {
            MoveToNextNode();
        } else {
            Handle_OnCinematicComplete(-1);
        }
    }

    public void Handle_OnSkipSecretEnding() {
        if (!GameStateService.Instance.GameState.seenCinematicEndingSecret) {
            MoveToNextNode();
        } else {
            Handle_OnCinematicComplete(-1);
        }
    }

    void Handle_OnInternalNodeLeavingComplete(int _index)
    {
        textController.SetVisible(false);

        nodes[curNode].ExecuteEntry(Handle_OnEntryComplete);
    }

    void Handle_OnEntryComplete(int _index)
    {
        transitioning = false;

        // A node with no text keys leaves the text hidden.
        if (nodeData[_index].textKeys != null && nodeData[_index].textKeys.Length > 0)
        {
            textController.SetVisible(true);

            textController.DeployTextWithId(nodeData[_index].textKeys, nodeData[_index].useSpecialFormat);
        }
    }

    void Handle_OnCinematicComplete(int _index)
    {
        // A second skip of a seen cinematic must not run the exit again.
        if (complete)
        {
            return;
        }

        complete = true;
        transitioning = false;

        // The cinematic of the active scene counts as seen from now on.
        string sceneName = SceneManager.GetActiveScene().name;
        GameState gameState = GameStateService.Instance.GameState;
        // The |= keeps flags that were set before. Only the flag that matches the active scene's
        // name can turn on.
        gameState.seenCinematicOpening |= sceneName == SceneConstants.SLIDES_OPENING;
        gameState.seenCinematicEnding |= sceneName == SceneConstants.SLIDES_ENDING;
        gameState.seenCinematicEndingSecret |= sceneName == SceneConstants.SLIDES_ENDINGSECRET;
        GameStateService.Instance.SaveGameState();

        // Together with complete, this makes any further MoveToNextNode call return early.
        initialized = false;

        vCamExitPoint.SetActive(true);

        textController.SetVisible(false);

        StartCoroutine(ExitProtocol());
    }

    IEnumerator ExitProtocol()
    {
        curtainsOut.SetActive(true);

        yield return new WaitForSeconds(exitDelay);

        OnCinematicComplete?.Invoke();
    }
}
