/*
 * Drives the pause screen. When the injected PauseMenu controller raises OnPause, it shows or
 * hides the content and subscribes to scheme and cancel input from PlayerInputUpdater. It also
 * shows the control hints for the current scheme and rebuilds pad navigation between the resume
 * button and the three world item buttons. Opening settings or a video popup unsubscribes input,
 * and that panel's close callback resubscribes and reapplies the scheme. InjectController must run
 * before any pause, because the pause and cancel handlers use controller.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PauseMenuView : MonoBehaviour
{
    public GameObject content;
    public GameObject gamePadControls;
    public GameObject pcControls;
    public GameObject levelProgressView;
    public Button resumeButton;
    public Button quitButton;
    public SettingsController settings;
    public VideoPlayerPopup vPlayerPopupW1;
    public VideoPlayerPopup vPlayerPopupW2;
    public VideoPlayerPopup vPlayerPopupW3;

    public Button worldItemBtnW1;
    public Button worldItemBtnW2;
    public Button worldItemBtnW3;

    public VidepPlayerTooltip worldItemTooltipW1;
    public VidepPlayerTooltip worldItemTooltipW2;
    public VidepPlayerTooltip worldItemTooltipW3;

    /// <summary>
    /// True only when the settings panel and all three video popups are inactive; a cancel press
    /// resumes the game only while this holds.
    /// </summary>
    public bool AllowResumeGame { get => !settings.isActiveAndEnabled 
            && !vPlayerPopupW1.isActiveAndEnabled
            && !vPlayerPopupW2.isActiveAndEnabled
            && !vPlayerPopupW3.isActiveAndEnabled; }

    private PlayerInputUpdater inputUpdater;
	/// <summary>
	/// Found once by a scene search and then cached; the getter can still return null, which
	/// Subscribe and Unsubscribe check for.
	/// </summary>
	public PlayerInputUpdater InputUpdater {
		get {
			if (inputUpdater == null) {
				inputUpdater = FindObjectOfType<PlayerInputUpdater>();
			}
			return inputUpdater;
		}
	}

    private Player playerComponent;
    private Player PlayerComponent {
        get {
            if (playerComponent == null) {
                playerComponent = FindObjectOfType<Player>();
            }
            return playerComponent;
        }
    }

    private WorldItemsUI worldItemUI;
    private WorldItemsUI WorldItemUI {
        get {
            if (worldItemUI == null) {
                worldItemUI = FindObjectOfType<WorldItemsUI>();
            }
            return worldItemUI;
        }
    }

    /// <summary>
    /// Applied to a completed world item graphic while its button is hovered or selected;
    /// Vector3.one puts it back.
    /// </summary>
    public Vector3 worldItemHighlightScale = new Vector3(2f, 2f, 2f);

	PauseMenu controller;

    /// <summary>
    /// Quit navigation as it was at injection; it is reapplied on every pause, so changes made by
    /// EditQuitNavigation last only until the next pause.
    /// </summary>
    UnityEngine.UI.Navigation defaultQuitNavigation;
    /// <summary>
    /// Navigation is a struct, so this is a separate working copy; EditQuitNavigation changes it,
    /// and earlier edits stay in it between calls.
    /// </summary>
    UnityEngine.UI.Navigation alteredQuitNavigation;

	#region Setup
	/// <summary>
	/// Sets the controller used by the resume and cancel logic and hooks OnGamePaused to its pause
	/// event; both navigation copies are skipped when quitButton is unassigned.
	/// </summary>
	public void InjectController(PauseMenu _controller) {
		controller = _controller;
		controller.OnPause += OnGamePaused;
		if (quitButton != null) {
            defaultQuitNavigation = quitButton.navigation;
            alteredQuitNavigation = quitButton.navigation;
        }
    }

    /// <summary>
    /// Only the down target changes; the other directions keep the values copied at injection. This
    /// requires quitButton to be assigned.
    /// </summary>
    public void EditQuitNavigation(Selectable _downSelectable) {
        alteredQuitNavigation.selectOnDown = _downSelectable;
        quitButton.navigation = alteredQuitNavigation;

    }

    // Called when the game is paused and resumed
    public void OnGamePaused(bool _pause) {  
		if (_pause) {
			// Subscribing first lets scheme and cancel events reach this view while paused;
			// settings is hidden so each pause opens on the main content.
			Subscribe();
			content.SetActive(true);
			settings.gameObject.SetActive(false);
			// The unpause branch removes this handler, so repeated pauses do not add it more than
			// once.
			settings.OnResetData += controller.Resume;
            if (quitButton != null) {
                quitButton.navigation = defaultQuitNavigation;
            }
            // Applies the current scheme right away, since onSchemeChange only reports later
            // changes.
            Handle_OnSchemeChanged(InputUpdater.CurrentScheme);

            // Button visibility follows world item completion as read at each pause.
            CalibrateWorldItemButtons();

            // Level progress is shown only outside the hub world and survival mode; the unpause
            // branch always hides it.
            if (!PlayerComponent.isInHubWorld && !PlayerComponent.isSurvivalMode) {
                levelProgressView.SetActive(true);
            }
        }
		else {
			// Once unsubscribed, cancel presses during play no longer reach
			// Handle_OnCancelPressed.
			Unsubscribe();
            RestoreWorldItemScales();
			content.SetActive(false);
			settings.OnResetData -= controller.Resume;
            levelProgressView.SetActive(false);
        }
	}
    #endregion

    #region Buttons Clicks
	/// <summary>
	/// Input is released so this view ignores cancel and scheme changes while settings is open; the
	/// close callback resubscribes and reselects for the current scheme.
	/// </summary>
	public void DisplaySettings() {
		Unsubscribe();

        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._Canvas_MenuOptionsButtonClick);
		settings.OpenSettings( () => {
			Subscribe();
			Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
		});
	}

    public void OnWorldItemClickW1() {
        OnWorldItemClick(vPlayerPopupW1);
    }

    public void OnWorldItemClickW2() {
        OnWorldItemClick(vPlayerPopupW2);
    }

    public void OnWorldItemClickW3() {
        OnWorldItemClick(vPlayerPopupW3);
    }

    /// <summary>
    /// Shared by the three click entry points. It follows the same unsubscribe and callback pattern
    /// as DisplaySettings, activating the popup before DisplayPopup and deactivating it in the
    /// callback.
    /// </summary>
    private void OnWorldItemClick(VideoPlayerPopup _vPlayerPopup) {
        Unsubscribe();

        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._Canvas_MenuOptionsButtonClick);
        _vPlayerPopup.gameObject.SetActive(true);
        _vPlayerPopup.DisplayPopup(() => {
            _vPlayerPopup.gameObject.SetActive(false);
            Subscribe();
            Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
        });
    }
    #endregion

    #region Input
    /// <summary>
    /// Subscribe and Unsubscribe must stay paired; a second Subscribe without an Unsubscribe
    /// between them adds both handlers twice.
    /// </summary>
    private void Subscribe() {
		if (InputUpdater != null) {
            InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
            InputUpdater.OnCancelPressed += Handle_OnCancelPressed;
        }
	}

	private void Unsubscribe() {
		if (InputUpdater != null) {
            InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
            InputUpdater.OnCancelPressed -= Handle_OnCancelPressed;
        }
	}

	private void Handle_OnSchemeChanged(string _currentScheme) {
		// Only the exact string "Gamepad" counts as a pad; any other scheme shows the PC hints and
		// clears the selection.
		bool gamePad = _currentScheme.Equals("Gamepad");

		pcControls.SetActive(!gamePad);
		gamePadControls.SetActive(gamePad);

		if (gamePad) {
			// A pad needs a selected element to navigate, so focus goes to resume; with other
			// schemes nothing stays highlighted.
			EventSystem.current.SetSelectedGameObject(resumeButton.gameObject);
		}
		else {
			EventSystem.current.SetSelectedGameObject(null);
		}
	}

	void Handle_OnCancelPressed () {
        if (PauseMenu.GameIsPaused) {
            // Returns when the controller reports that this cancel came in the same frame as the
            // pause input.
            if (controller.SameFrameAsPauseInput) {
                return;
            }

            if (AllowResumeGame) {
                StartCoroutine(WaitForOneFrameAndResume());
            }
        }
    }
	
	/// <summary>
	/// yield return 0 resumes the coroutine on the next frame, so Resume runs one frame after the
	/// cancel.
	/// </summary>
	IEnumerator WaitForOneFrameAndResume () {
		yield return 0;
		controller.Resume();
	}
    #endregion

    #region WorldItems
    /// <summary>
    /// Each button is shown and interactable only when its world item is complete. Navigation is
    /// then chained: resume's left points to the first shown button, and shown buttons link up and
    /// down in W1, W2, W3 order, skipping hidden ones. Each shown button's right points back to
    /// resume. Example: with W1 hidden and W2, W3 shown, resume left goes to W2, W2 down to W3 and
    /// W3 up to W2. Directions not assigned here keep their current values.
    /// </summary>
    void CalibrateWorldItemButtons() {
        worldItemTooltipW1.HideVideoPlayer();
        worldItemTooltipW2.HideVideoPlayer();
        worldItemTooltipW3.HideVideoPlayer();

        worldItemBtnW1.interactable = GameStateService.Instance.IsWorldItemCompleteForID(PlayerConstants.ID_WORLDITEM_RIFTSLASHER);
        worldItemBtnW2.interactable = GameStateService.Instance.IsWorldItemCompleteForID(PlayerConstants.ID_WORLDITEM_MINIDISCOBALL);
        worldItemBtnW3.interactable = GameStateService.Instance.IsWorldItemCompleteForID(PlayerConstants.ID_WORLDITEM_POCKETDUCKINATOR);

        worldItemBtnW1.gameObject.SetActive(worldItemBtnW1.interactable);
        worldItemBtnW2.gameObject.SetActive(worldItemBtnW2.interactable);
        worldItemBtnW3.gameObject.SetActive(worldItemBtnW3.interactable);

        // Navigation is a struct, so these are copies; the edits take effect only when they are
        // assigned back at the end.
        UnityEngine.UI.Navigation resumeNavigation = resumeButton.navigation;
        UnityEngine.UI.Navigation nav1 = worldItemBtnW1.navigation;
        UnityEngine.UI.Navigation nav2 = worldItemBtnW2.navigation;
        UnityEngine.UI.Navigation nav3 = worldItemBtnW3.navigation;

        if (worldItemBtnW1.interactable) {
            resumeNavigation.selectOnLeft = worldItemBtnW1;
            nav1.selectOnRight = resumeButton;
 
            if (worldItemBtnW2.interactable) {
                nav1.selectOnDown = worldItemBtnW2;
                nav2.selectOnUp = worldItemBtnW1;
                nav2.selectOnRight = resumeButton;

                if (worldItemBtnW3.interactable) {
                    nav2.selectOnDown = worldItemBtnW3;
                    nav3.selectOnUp = worldItemBtnW2;
                    nav3.selectOnRight = resumeButton;
                }
            } else {
                if (worldItemBtnW3.interactable) {
                    nav1.selectOnDown = worldItemBtnW3;
                    nav3.selectOnUp = worldItemBtnW1;
                    nav3.selectOnRight = resumeButton;
                }
            }
        } else {
            if (worldItemBtnW2.interactable) {
                resumeNavigation.selectOnLeft = worldItemBtnW2;
                nav2.selectOnRight = resumeButton;
                if (worldItemBtnW3.interactable) {
                    nav2.selectOnDown = worldItemBtnW3;
                    nav3.selectOnUp = worldItemBtnW2;
                    nav3.selectOnRight = resumeButton;
                }
            } else {
                if (worldItemBtnW3.interactable) {
                    resumeNavigation.selectOnLeft = worldItemBtnW3;
                    nav3.selectOnRight = resumeButton;
                }
            }
        }

        worldItemBtnW1.navigation = nav1;
        worldItemBtnW2.navigation = nav2;
        worldItemBtnW3.navigation = nav3;

        resumeButton.navigation = resumeNavigation;
    }

    /// <summary>
    /// Hover and selection use the same scale handler, so the highlight appears with both a mouse
    /// and a pad.
    /// </summary>
    public void OnWorldItemButtonPointerEnter(int _id) {
        RefreshWorldItemScales(_id, true);
    }

    public void OnWorldItemButtonPointerExit(int _id) {
        RefreshWorldItemScales(_id, false);
    }

    public void OnWorldItemButtonSelected(int _id) {
        RefreshWorldItemScales(_id, true);
    }

    public void OnWorldItemButtonDeselected(int _id) {
        RefreshWorldItemScales(_id, false);
    }

    /// <summary>
    /// _id is 1-based, so _id 1 scales m_worldItems[0]. Growing sets worldItemHighlightScale and
    /// shrinking sets Vector3.one.
    /// </summary>
    void RefreshWorldItemScales(int _id, bool _grow) {
        if (_grow) {
            WorldItemUI.m_worldItems[_id - 1].m_ItemCompleted.transform.localScale = worldItemHighlightScale;
        } else {
            WorldItemUI.m_worldItems[_id - 1].m_ItemCompleted.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Resets every world item on unpause, so no highlight remains even if no exit or deselect
    /// event arrived.
    /// </summary>
    void RestoreWorldItemScales() {
        for (int i = 0; i < WorldItemUI.m_worldItems.Length; i++) {
            WorldItemUI.m_worldItems[i].m_ItemCompleted.transform.localScale = Vector3.one;
        }
    }
    #endregion
}
