/*
 * Runs the hydra boss fight from the intro to the boss's death. Collecting the duck starts
 * EntryPipeline, which freezes time and plays the glitch intro. The move animation's completion
 * spawns the hydra, and that hydra's own animation callback ends the intro. EntryPipeline stores
 * the player mode and time scale in fields, and OnHydraIsReadyToAttack later restores them, so it
 * must run after EntryPipeline. During the fight, each hydra removal reported by
 * HydraInstanceController costs the boss one HP, and reaching zero triggers the single death
 * sequence in Die.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class HydraBoss : MonoBehaviour {

    public float initialDelay = 1f; //time to wait between collecting duck and glitch animation

    public GameObject hydraEnemy;
    public Transform spawnPosition;

    public GameObject deathEffect;
    public GameObject bossReward;

    public GameObject vCamIntro;
    public GameObject flashCanvas;

    [SerializeField]
    private GameObject objectForSound;

    public Transform DeathEffectTransform;

    public RendererSpriteAnimation glitchedDuckAnim;
    public RendererSpriteAnimation glitchedRiftAnim;
    public LocalMoveAnimation moveAnim;
    public Duck duck;
    public bool dead = false;

    [Header("HP")]
    public BossHealth hpComponent;
    public HPView hpView;

    private Player player;
    private cameraShake cameraShaker;
    private Player.PlayerMode previousMode;
    private float cachedTimeScale;

    [SerializeField]
    private EventReference bossDieSound;

    [SerializeField]
    private EventReference bossDieMusicCue;

    [SerializeField]
    private EventReference bossStartupSound;

    public PARAMETER_ID DuckwashBossHealthPercentageID;

    /// <summary>
    /// Looks up the FMOD parameter once by name, so RefreshHPView can set it by its cached ID on
    /// every HP change.
    /// </summary>
    void Awake()
    {
        PARAMETER_DESCRIPTION outDescription;
        RuntimeManager.StudioSystem.getParameterDescriptionByName("DuckwashBossHealth", out outDescription);
        DuckwashBossHealthPercentageID = outDescription.id;
    }

    private void Start() {
        player = FindObjectOfType<Player>();
        cameraShaker = FindObjectOfType<cameraShake>();
        hpComponent.OnHPChanged.AddListener(RefreshHPView);
        hpComponent.OnKilled.AddListener(RefreshHPView);
        // The value passed depends on the journey loop and is offset by one, so loop 0 passes 1.
        hpComponent.Initialize(JourneyProgressionService.Instance.Loop + 1);
        // Every hydra removal, including those from chain explosions, lands in
        // Handle_OnEntityKilled and deals exactly one point of damage.
        HydraInstanceController.Instance.OnEntityRemoved += Handle_OnEntityKilled;

        // The upgrade pickup is registered only while the world3 boss token is still 0.
        if (GameStateService.Instance.GetWorldItemStateWithID("world3").bossToken == 0)
        {
            PickupTrackerService.Instance.RegisterPickup(PickupTier.upgradeB3);
        }
    }

    private void RefreshHPView() {
        // The normalized HP is scaled by 100 for the music parameter, so 0.25 is sent as 25.
        RuntimeManager.StudioSystem.setParameterByID(DuckwashBossHealthPercentageID, hpComponent.NormalizedHP*100);
        hpView.RefreshHP(hpComponent.NormalizedHP);
    }

    private void Handle_OnEntityKilled() {
        hpComponent.ApplyDamage(1);
        if (hpComponent.IsDead){
            Die();
        }
    }

    private void Die() {
        // The dead flag makes the death sequence run once, even if further hydra removals arrive
        // after HP has reached zero.
        if (!dead)
        {
            glitchedRiftAnim.gameObject.SetActive(false);
            // Blocks spawning in the controller, so queued and later spawn requests are answered
            // false.
            HydraInstanceController.Instance.StopSpawn();

            //produce effects
            player.ActivateGodMode();
            dead = true;
            cameraShaker.explosionShake();
            Instantiate(deathEffect, DeathEffectTransform.position, Quaternion.identity);
            Instantiate(bossReward, DeathEffectTransform.position, Quaternion.identity);

            //play sounds
            RuntimeManager.PlayOneShotAttached(bossDieSound, objectForSound);
            RuntimeManager.PlayOneShot(bossDieMusicCue);

            GameStateService.Instance.BossKilled();
            GameStateService.Instance.EnemiesKilled();

            // timemachine
            TimeMachine.bossDead = true;

            // music
            RuntimeManager.StudioSystem.setParameterByName("DuckwashBossPresentYesNo", 0);
            RuntimeManager.StudioSystem.setParameterByID(MusicManagerNEW.Instance.MusicTypeParamID, 6);

            FrameStopManager.StopFrameEffect(FrameStopManager.bossDeathStopParams);

            //achievement
            AchievementsService.Instance.UnlockAchievement(AchievementsConstants.EL_PATO_PARADOJA);
            Destroy(this.gameObject);
        }
    }

    public void OnDuckIsCollected() {
        if (duck == null) {
            duck = FindObjectOfType<Duck>();
        }
        
        //unactive duck and play glitched duck animation + effect
        duck.gameObject.SetActive(false);
        glitchedDuckAnim.gameObject.SetActive(true);

        //play FMOD sound
        RuntimeManager.PlayOneShotAttached(bossStartupSound, objectForSound);
        StartCoroutine(EntryPipeline());
    }

    private void OnHydraIsReadyToAttack() {
        // Restores the time scale cached in EntryPipeline before the freeze.
        Time.timeScale = cachedTimeScale;
        FindObjectOfType<PauseMenu>().BlockPauseInput(false);
        hpView.gameObject.SetActive(true);
        vCamIntro.SetActive(false);
        // Returns the player to the mode captured at the start of EntryPipeline.
        player.TransformIntoMode(previousMode);
    }

    private IEnumerator EntryPipeline() {
        // The current mode is captured before switching to Cinematic; otherwise Cinematic itself
        // would be restored later.
        previousMode = player.mode;
        player.TransformIntoMode(Player.PlayerMode.Cinematic);
        FindObjectOfType<PauseMenu>().BlockPauseInput(true);
        cachedTimeScale = Time.timeScale;
        // Time is frozen here, which is why the waits below use real time: a scaled WaitForSeconds
        // would never finish at a time scale of 0.
        Time.timeScale = 0;
        vCamIntro.SetActive(true);
        yield return new WaitForSecondsRealtime(initialDelay);
        flashCanvas.SetActive(true);
        yield return new WaitForSecondsRealtime(0.15f);
        glitchedRiftAnim.gameObject.SetActive(true);
        // When the move animation completes, Handle_OnGlitchComplete is called, which spawns the
        // hydra.
        moveAnim.PlayAnimation(Handle_OnGlitchComplete);
        glitchedDuckAnim.PlayAnimation();
    }
    
    private void Handle_OnGlitchComplete(){
        // The spawned hydra's intro animation calls OnHydraIsReadyToAttack when it ends, which
        // unfreezes time and shows the HP bar.
        Instantiate(hydraEnemy, spawnPosition.position, Quaternion.identity).GetComponent<RendererSpriteAnimationWithEvents>().PlayAnimation(OnHydraIsReadyToAttack);
        glitchedDuckAnim.gameObject.SetActive(false);
    }
}
