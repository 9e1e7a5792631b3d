/*
 * A hub portal that stays locked until the global bosses-killed stat reaches
 * bossesDefeatedToUnlock; demo mode always locks it. When the player touches it, it plays the
 * teleport effect and sound, waits 1 second, starts the transition and waits 0.2 seconds more. It
 * then loads the target scene, clears world items and sets music parameters.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using FMODUnity;
using Localization;

public class LevelPortal : MonoBehaviour {

    private Player thePlayer;
	public int levelIndexToTransport;
	public string levelStringToTransport;
	private Animator transition;
    private bool locked = false;
	public int bossesDefeatedToUnlock;
	/// <summary>
	/// Disabled while locked, so the trigger cannot fire and the player cannot warp.
	/// </summary>
	public CircleCollider2D collider;
    public GameObject lockObject;
    public GameObject demoLockObject;
    public LocalizationComponent unlockComp;
	/// <summary>
	/// Localized text with a placeholder that is filled with bossesDefeatedToUnlock.
	/// </summary>
	private const string LOCALKEY_PREFIX = "HUB_RunsToUnlock_01";

	void Start(){
        locked = false;
		thePlayer = FindObjectOfType<Player>();
		transition = GameObject.Find("LevelLoader").GetComponentInChildren<Animator>();
		//determines if we should turn off the level entry based on bosses killed
		CheckIfDisable();
	}

	void OnTriggerEnter2D(Collider2D other){
		if(other.tag == "Player"){
			thePlayer.TeleportPlayerEffect();
				StartCoroutine(Warp());
		}
	}

	public void CheckIfDisable(){
        // For example, 2 bosses killed with 3 required gives locked.
        bool shouldLock = GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_BOSSESKILLED) < bossesDefeatedToUnlock;
        SetLocked(shouldLock);
    }

    public IEnumerator Warp() {
		RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFX");
		yield return new WaitForSeconds(1f);
		transition.SetTrigger("Start");
		yield return new WaitForSeconds(0.2f);

        // An index of 0 means the scene is loaded by name, so scene index 0 can never be targeted
        // through the index.
        if (levelIndexToTransport != 0){
            // The scene switch finishes on the next frame, so the lines after it in this coroutine
            // still run.
            SceneManager.LoadScene(levelIndexToTransport);
			RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFXEndlessMode");
        }
        else{
			SceneManager.LoadScene(levelStringToTransport);
			RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFXEndlessMode");
        }

		GameStateService.Instance.GameState.worldItems.Clear();
		UpdateMusicParams();
    }

    private void SetLocked(bool _locked) {
        if (DemoManager.DemoMode) {
            // Demo mode overrides the requested state and always locks.
            _locked = true; 
        } 
        
        locked = _locked;
        collider.enabled = !_locked;
        // In demo mode the regular lock is hidden and the demo lock below is shown instead.
        lockObject.SetActive(_locked && !DemoManager.DemoMode);
        if (demoLockObject != null) {
            demoLockObject.SetActive(DemoManager.DemoMode);
        }
        Handle_RefreshRequest();
    }

    private void Handle_RefreshRequest() {
        if (locked) {
			int bossStat = GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_BOSSESKILLED);
            string _text = string.Format(LocalizationService.Instance.GetTextWithKey(LOCALKEY_PREFIX), bossesDefeatedToUnlock);
            // Passes this method as the callback, so the component can call it again to rebuild
            // the text from the current lock state.
            unlockComp.SetText(_text, Handle_RefreshRequest);
        }
		else {
			unlockComp.SetText(string.Empty, Handle_RefreshRequest);
        }
    }

    [EditorUtils.Button]
    public void DEBUG_SetLocked() {
        SetLocked(true);
    }

    [EditorUtils.Button]
    public void DEBUG_SetUnlocked() {
        SetLocked(false);
    }

	void UpdateMusicParams()
	{
        // Only these two scene names set global music parameters; other targets leave them
        // unchanged.
        if (levelStringToTransport == "Lab Sandbox") { MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("labWorld"); }
        if (levelStringToTransport == "Level_X Survival Mode") { MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("survivalMode"); }
	}
}
