/*
 * Runs the world item unlock cinematic. OnEnable plays the unlock sound, blocks player input and
 * hides the curtain objects. The first Update freezes time and chains the pieces, each moving and
 * fusing before the next starts. The complete item then grows and leads either to a tutorial popup
 * or straight to the exit, which restores time, input, pause flags and sound parameters.
 */
using UnityEngine;

public class WorldItemViewController : MonoBehaviour
{    
    public GameObject[] spawnUnderCurtains;
    public WorldItemPieceView[] pieces;
    public WorldItemCompleteView complete;
    public GameObject root;
    public GameObject flash;
    public float curtainDelay = 0.25f;
    public VideoPlayerPopup vPlayerPopup;
    public string tutoStatKey;
    /// <summary>
    /// Unscaled seconds accumulated since OnEnable, which resets it to 0 so that each enable
    /// restarts the sequence.
    /// </summary>
    private float curtainDelayEta;
    private bool curtainDeployed;

    Player player;

    void OnEnable(){
        player = FindObjectOfType<Player>();
        PlayAnimationSFX();
        curtainDeployed = false;
        curtainDelayEta = 0;
        player.SetCinematicInputBlock(true);
        flash.SetActive(false);
        ShowUnderCurtains(false);
    }

    void ShowUnderCurtains(bool _show){
        foreach (var spawnElem in spawnUnderCurtains)
        {
            spawnElem.SetActive(_show);
        }
    }

    void Initialize(){ 
        // Freezes scaled game time while the cinematic runs; ExitProtocol sets it back to 1.
        Time.timeScale = 0.0f;
        complete.gameObject.SetActive(true);
        complete.Spawn();

        foreach (var piece in pieces)
        {
            piece.Spawn();
        }

        ExecuteMovement(0);
    }

    /// <summary>
    /// Example with 3 pieces: piece 0 moves and fuses, then piece 1, then piece 2, and the call
    /// with index 3 starts the growth. With no pieces, the growth starts at once.
    /// </summary>
    void ExecuteMovement(int _index){
        if(_index < pieces.Length)
        {
            int nextIndex = _index + 1;

            pieces[_index].MoveToTarget(()=>{
                pieces[_index].Fusion();
                ExecuteMovement(nextIndex);
            });
        }
        else
        {
            // The tutorial shows only when the stat equals exactly 1; any other value goes
            // straight to the exit.
            if(GameStateService.Instance.GetStatValueWithID(tutoStatKey, 0) == 1)
            {
                complete.Grow(()=>{
                    DisplayTutorial();
                });                
            }
            else{                
                complete.Grow(()=>{
					ExitProtocol();
				});
            }            
            
            // The flash turns on as the growth starts, not when it ends.
            flash.SetActive(true);            
        }
    }

    void DisplayTutorial()
    {
        // The grown item is hidden before the popup opens, and ExitProtocol is handed to the popup
        // so that the same cleanup runs when the video closes.
        complete.gameObject.SetActive(false);
        
        vPlayerPopup.gameObject.SetActive(true);
        vPlayerPopup.DisplayPopup(ExitProtocol);
    }

    void ExitProtocol(){
        // Restores full speed whatever timeScale was before the cinematic.
        Time.timeScale = 1.0f;
        player.SetCinematicInputBlock(false);
        root.SetActive(false);
        PauseMenu.GameIsPaused = false;
        PauseMenu.pickingUpgrade = false;
        ResetAnimationSFXParameters();
    }
    void Update()
    {
        if(curtainDeployed)
            return;

        // Once, on the first frame after enable.
        if (curtainDelayEta == 0)
        {
            Initialize();
        }

        // Unscaled delta, because timeScale has been 0 since Initialize ran.
        curtainDelayEta += Time.unscaledDeltaTime;
        if (curtainDelayEta >= curtainDelay)
        {
            curtainDeployed = true;
            ShowUnderCurtains(true);

        }
    }

    /// <summary>
    /// Every branch sets both parameters to 1 and differs only in the event it plays; unknown root
    /// names fall back to the W1 event. A null root plays nothing and leaves the parameters
    /// unchanged.
    /// </summary>
    private void PlayAnimationSFX() { 
        if(root != null)
            switch(root.name)
            {
                case "WorldItemViewController_W1":
                    FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", 1);
                    FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", 1);
                    FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/WorldItems/WorldItem_UnlockAnimation_RiftSlasher");
                    break;
                case "WorldItemViewController_W2":
                    FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", 1);
                    FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", 1);
                    FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/WorldItems/WorldItem_UnlockAnimation_MiniDiscoBall");
                    break;
                case "WorldItemViewController_W3":
                    FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", 1);
                    FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", 1);
                    FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/WorldItems/WorldItem_UnlockAnimation_PocketDuckinator");
                    break;
                default:
                    FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", 1);
                    FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", 1);
                    FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/WorldItems/WorldItem_UnlockAnimation_RiftSlasher");
                    break;
            }
    }

    private void ResetAnimationSFXParameters() {
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", 0);
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", 0);
    }
}
