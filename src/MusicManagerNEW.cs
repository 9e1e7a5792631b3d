/*
 * Keeps one FMOD Studio music event playing across scene loads and controls it by writing global
 * Studio parameters. Awake keeps only the first manager and creates the event instance. It also
 * caches each parameter ID by name through GetParameterIDs and fetches the music bus. Start then
 * begins playback, and OnDestroy stops and releases the instance. Scene code calls
 * SetGlobalFMODMusicParameters with a scene-type string, which overwrites a fixed set of global
 * parameters with that scene's values and unmutes the bus. The cached IDs, the bus and the event
 * handle are shared state that only become valid once Awake has run on the surviving manager.
 */
using FMOD.Studio;
using UnityEngine;
using FMODUnity;

/// <summary>
/// Unity component meant to sit on one GameObject that outlives scene loads; other scripts reach
/// the surviving copy through the static Instance.
/// </summary>
public class MusicManagerNEW : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run. Any later copy finds it non-null and destroys itself, and
    /// this class never reassigns or clears it, so it keeps referring to that first manager.
    /// </summary>
    public static MusicManagerNEW Instance { get; private set; }

    /// <summary>
    /// Event chosen in the Inspector; Awake turns it into the single instance that the rest of the
    /// class drives.
    /// </summary>
    [SerializeField]
    private EventReference newBackgroundMusicNested;

    /// <summary>
    /// The one live instance of the music event: created in Awake, started in Start, and stopped
    /// and released in OnDestroy. It is public, so other scripts can read the handle through
    /// Instance.
    /// </summary>
    public EventInstance newBackgroundMusicNestedInstance;

    /// <summary>
    /// Like every PARAMETER_ID field below, this holds its default value until GetParameterIDs
    /// fills it in Awake. SetGlobalFMODMusicParameters writes it as 0 only in the mainMenu,
    /// normalSlides, discoSlides, endingSlide, credits and default branches. The level and boss
    /// branches leave its value as it was.
    /// </summary>
    public PARAMETER_ID NumberOfBulletsParamID;

    /// <summary>
    /// Every branch of SetGlobalFMODMusicParameters leaves this at 0, but mainMenu and default
    /// first write 1 and then 0 within the same call.
    /// </summary>
    public PARAMETER_ID RestartGameFromSuccessParamID;
    
    public PARAMETER_ID PauseMenuActiveParamID;

    /// <summary>
    /// Written in every branch with a per-scene value of 0, 1, 2, 3, 5, 6, 7 or 9, and several
    /// scene types share a value: labWorld, normalLevel, normalBoss and survivalMode all write 0.
    /// </summary>
    public PARAMETER_ID MusicTypeParamID;

    /// <summary>
    /// Written, always as 0, only by the mainMenu and endingSlide branches; every other scene type
    /// leaves its current value alone.
    /// </summary>
    public PARAMETER_ID PlayerDeadOrNotParamID;

    public PARAMETER_ID MenuYesOrNoParamID;

    public PARAMETER_ID DuckCountParamID;

    /// <summary>
    /// Only the discoBoss branch writes 1; every other branch writes 0.
    /// </summary>
    public PARAMETER_ID DiscoBossPresentYesNoParamID;

    /// <summary>
    /// Written as 100 by every branch except discoBoss and duckwashBoss, which keep whatever value
    /// it already had.
    /// </summary>
    public PARAMETER_ID DiscoBossHealthParamID;

    /// <summary>
    /// Written as 0 by the same six branches that reset NumberOfBullets and left untouched by the
    /// others.
    /// </summary>
    public PARAMETER_ID NumberOfBulletsDiscoParamID;

    /// <summary>
    /// Written as 1 by every branch except discoSlides.
    /// </summary>
    public PARAMETER_ID TitleCardNumberParamID;

    /// <summary>
    /// Only normalBoss writes 1 here; all other branches write 0. The matching health percentage is
    /// written as 100 in every branch.
    /// </summary>
    public PARAMETER_ID PortalBossPresentYesOrNoID;

    public PARAMETER_ID PortalBossHealthPercentageID;

    /// <summary>
    /// Filled from the Studio parameter named DuckwashBossPresentYesNo; only the duckwashBoss
    /// branch writes 1.
    /// </summary>
    public PARAMETER_ID DuckwashBossPresentYesOrNoID;

    public PARAMETER_ID DuckwashBossHealthPercentageID;

    /// <summary>
    /// Written as 0 by every branch; this class never writes any other value to it.
    /// </summary>
    public PARAMETER_ID DuckwashAIPresentYesOrNoID;

    /// <summary>
    /// Set to 3 by the duckwashBoss and endingSlide branches and to 0 by every other branch.
    /// </summary>
    public PARAMETER_ID FinalSlidesMusicID;

    /// <summary>
    /// The first parameter written in every branch, and always written as 0.
    /// </summary>
    public PARAMETER_ID AITransitionVolumeID;

    /// <summary>
    /// Fetched once in Awake by its path string. Every branch of SetGlobalFMODMusicParameters calls
    /// setMute(false) on it, so any scene switch through that method undoes an earlier mute on this
    /// bus.
    /// </summary>
    private Bus backgroundMusicBus;

    /// <summary>
    /// Awake runs before Start, so the event instance, the parameter IDs and the bus handle are all
    /// ready by the time Start plays the event.
    /// </summary>
    private void Awake()
    {
        // The first manager to wake claims the static slot; each later one fails this test and
        // goes to the else branch.
        if(Instance == null) //if there is no exisitng MusicManager
        {
            Instance = this; //set static instacne to ourself
        }
        else
        {
            // The return matters: without it, the duplicate would go on to create a second event
            // instance and repeat the lookups, because Unity only destroys the object at the end
            // of the frame.
            Destroy(this.gameObject); //destory ourself cuz there is another exsiting MusicManager
            return;
        }
        // Keeps the manager, and with it the event instance, alive across scene loads, so later
        // scenes change the music through parameters instead of starting a new event.
        DontDestroyOnLoad(this.gameObject);//we dont destory on load
        // Creates the instance without playing it; playback begins in Start.
        newBackgroundMusicNestedInstance = RuntimeManager.CreateInstance(newBackgroundMusicNested);

        //sets data
        GetParameterIDs();

        //gets the bus to mute master music after slides
        backgroundMusicBus = RuntimeManager.GetBus("bus:/AffectedBySlowMo/Music");
    }

    /// <summary>
    /// Begins playback of the instance created in Awake. From here on, scene changes affect it only
    /// through the global parameters and the bus mute.
    /// </summary>
    private void Start()
    {
        newBackgroundMusicNestedInstance.start(); //always playing
    }

    /// <summary>
    /// Ends the event when the manager's GameObject is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        // ALLOWFADEOUT lets the event finish by its own fade settings instead of cutting off at
        // once.
        newBackgroundMusicNestedInstance.stop(STOP_MODE.ALLOWFADEOUT);
        // Release marks the instance to be freed once it has stopped, so the handle must not be
        // used after this call.
        newBackgroundMusicNestedInstance.release();
    }

    /// <summary>
    /// Moves the global music parameters to the preset for a scene type. Each branch writes its
    /// parameters in a fixed order, starting with AITransitionVolume at 0 and ending with unmuting
    /// the bus; any parameter a branch skips keeps its previous value. For example, going from
    /// normalLevel to discoBoss changes MusicType from 0 to 2 and DiscoBossPresentYesNo from 0 to
    /// 1, while DiscoBossHealth stays at the 100 that normalLevel wrote.
    /// </summary>
    public void SetGlobalFMODMusicParameters(string typeOfScene)
    {
        // The string is matched exactly and case-sensitively, so a misspelt name or null goes to
        // the default branch.
        switch (typeOfScene)
        {
            // The fullest reset of all branches. Besides the shared writes, it zeroes both bullet
            // counts and PlayerDeadOrNot and sets MenuYesOrNo to 1.
            case "mainMenu":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsParamID, 0.0f);

                // The parameter ends at 0, but a 1 is written first; most other branches write
                // only the 0.
                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 1.0f);
                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PlayerDeadOrNotParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                //set to no from being in disco boss, OR if we do RESTARTGAME, since that restarts song, AND resets bullets. 
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsDiscoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // Leaves NumberOfBullets, PlayerDeadOrNot and NumberOfBulletsDisco unwritten, so those
            // values carry over from the previous scene.
            case "hubWorld":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                // MusicType 6 is used by this branch alone.
                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 6.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // Makes exactly the same writes as normalLevel and survivalMode, MusicType 0 included;
            // the three differ only in their case label.
            case "labWorld":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;


            // A menu-style preset with MenuYesOrNo at 1 and both bullet counts at 0. It uses
            // MusicType 9, which endingSlide also writes.
            case "normalSlides":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 9.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsDiscoParamID, 0.0f); //for beats non-disco sections

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // Same writes as labWorld and survivalMode; running totals such as NumberOfBullets are
            // not reset here.
            case "normalLevel":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // Differs from normalLevel only in the portal boss presence flag, which is written as
            // 1 further down.
            case "normalBoss":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                //set percentage to 100 so it begins if boss is present
                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // The only branch that leaves TitleCardNumber unwritten, and one of the two branches
            // that also call bulletCounter.addBullets, so this branch has an effect outside FMOD.
            case "discoSlides":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                // MusicType 3 is written only by this branch.
                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 3.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                //bullets start at 0, do not want it to increase based off of having bullets. 
                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsDiscoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                bulletCounter.addBullets(10); //because counter is on title card, and initial title card for disco when
                //map loads does not add bullets yet for overlay. 

                break;


            // Writes MusicType 2, the same value as discoBoss, and leaves both bullet-count
            // parameters as they were.
            case "discoLevel":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 2.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // Differs from discoLevel in two ways: it sets the disco boss flag to 1, and it does
            // not write DiscoBossHealth, so that parameter keeps its previous value.
            case "discoBoss":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 2.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                // Only branch that sets this flag to 1; any other scene type sent afterwards sets
                // it back to 0.
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //not changing other param

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // Shares MusicType 7 with duckwashBoss; otherwise it makes the same writes as a normal
            // level.
            case "duckwashLevel":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 7.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // Besides raising the duckwash boss flag, this branch also sets FinalSlidesMusic to 3
            // and, like discoBoss, skips DiscoBossHealth.
            case "duckwashBoss":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                // Only this branch and endingSlide write 3 here.
                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 3.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 7.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 1.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                // Runs after all the FMOD writes and the unmute. The fixed amount of 70 is passed
                // on every call of this branch.
                bulletCounter.addBullets(70);

                break;

            //reseting plays credits music, 
            case "endingSlide":

                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                // Close to the mainMenu reset: it clears PlayerDeadOrNot and both bullet counts.
                // It differs in writing MusicType 9 and FinalSlidesMusic 3, and it has no
                // RestartGameFromSuccess 1-then-0 sequence.
                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 3.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 9.0f);

                RuntimeManager.StudioSystem.setParameterByID(PlayerDeadOrNotParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsDiscoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;


            // Writes MusicType 1 like mainMenu but sets MenuYesOrNo to 0 and leaves
            // PlayerDeadOrNot untouched.
            case "credits":
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsDiscoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // Same writes as labWorld and normalLevel.
            case "survivalMode":
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;

            // Reached by any unlisted string, including null. It makes the same writes as mainMenu
            // except that MusicType becomes 5 and PlayerDeadOrNot is left as it was.
            default:
                //reset all params to inital state
                RuntimeManager.StudioSystem.setParameterByID(AITransitionVolumeID, 0.0f); //fade out

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 1.0f);
                RuntimeManager.StudioSystem.setParameterByID(RestartGameFromSuccessParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(PauseMenuActiveParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(FinalSlidesMusicID, 0.0f);

                // MusicType 5 is written only by this fallback branch.
                RuntimeManager.StudioSystem.setParameterByID(MusicTypeParamID, 5.0f);

                RuntimeManager.StudioSystem.setParameterByID(MenuYesOrNoParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckCountParamID, 0.0f);

                //set to no from being in disco boss, OR if we do RESTARTGAME, since that restarts song, AND resets bullets. 
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossPresentYesNoParamID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DiscoBossHealthParamID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(NumberOfBulletsDiscoParamID, 0.0f);

                RuntimeManager.StudioSystem.setParameterByID(TitleCardNumberParamID, 1.0f);

                RuntimeManager.StudioSystem.setParameterByID(PortalBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(PortalBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossPresentYesOrNoID, 0.0f);
                RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, 100.0f);

                RuntimeManager.StudioSystem.setParameterByID(DuckwashAIPresentYesOrNoID, 0.0f);

                //unmute music from slides
                backgroundMusicBus.setMute(false);

                break;
        }
    }



    //get the parameters IDs. 
    private void GetParameterIDs()
    {
        // Looks up each global parameter by its exact name in the Studio project and keeps only
        // the ID, so every later set call can use the ID instead of a name. The names are matched
        // against the project, not against the field names.
        RuntimeManager.StudioSystem.getParameterDescriptionByName("NumberOfBullets", out var paramDesc1);
        NumberOfBulletsParamID = paramDesc1.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("RestartGameFromSuccess", out var paramDesc2);
        RestartGameFromSuccessParamID = paramDesc2.id;
        
        RuntimeManager.StudioSystem.getParameterDescriptionByName("PauseMenuActive", out var paramDesc3);
        PauseMenuActiveParamID = paramDesc3.id;

        // The out variable numbers skip values; each variable is used only to copy its id into one
        // field.
        RuntimeManager.StudioSystem.getParameterDescriptionByName("MusicType", out var paramDesc6);
        MusicTypeParamID = paramDesc6.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("PlayerDeadOrNot", out var paramDesc7);
        PlayerDeadOrNotParamID = paramDesc7.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("MenuYesOrNo", out var paramDesc8);
        MenuYesOrNoParamID = paramDesc8.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("DuckCount", out var paramDesc9);
        DuckCountParamID = paramDesc9.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("DiscoBossPresentYesNo", out var paramDesc13);
        DiscoBossPresentYesNoParamID = paramDesc13.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("DiscoBossHealth", out var paramDesc14);
        DiscoBossHealthParamID = paramDesc14.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("NumberOfBulletsDisco", out var paramDesc16);
        NumberOfBulletsDiscoParamID = paramDesc16.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("TitleCardNumber", out var paramDesc18);
        TitleCardNumberParamID = paramDesc18.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("PortalBossPresentYesOrNo", out var paramDesc19);
        PortalBossPresentYesOrNoID = paramDesc19.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("PortalBossHealthPercentage", out var paramDesc21);
        PortalBossHealthPercentageID = paramDesc21.id;

        // The looked-up name ends in PresentYesNo while the field ends in PresentYesOrNo; the
        // string, not the field name, must match the Studio project.
        RuntimeManager.StudioSystem.getParameterDescriptionByName("DuckwashBossPresentYesNo", out var paramDesc24);
        DuckwashBossPresentYesOrNoID = paramDesc24.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("DuckwashBossHealth", out var paramDesc25);
        DuckwashBossHealthPercentageID = paramDesc25.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("DuckwashAIPresentYesNo", out var paramDesc26);
        DuckwashAIPresentYesOrNoID = paramDesc26.id;

        // The order of these lookups does not matter, since each one fills only its own field;
        // SetGlobalFMODMusicParameters writes AITransitionVolume first regardless.
        RuntimeManager.StudioSystem.getParameterDescriptionByName("FinalSlidesMusic", out var paramDesc27);
        FinalSlidesMusicID = paramDesc27.id;

        RuntimeManager.StudioSystem.getParameterDescriptionByName("AITransitionVolume", out var paramDesc28);
        AITransitionVolumeID = paramDesc28.id;
    }
}
