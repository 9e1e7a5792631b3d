/*
 * Spawns waves of the spawnee prefab while the player is alive, within distanceToStartSpawning of
 * the detection point, and the enemy count is within its limit. Start caches the player, enemy
 * counter and bullet counter and begins a two-second warm-up. After that, Update starts
 * callSpawnObjectWithCooldown whenever switcherino allows; it waits out the delays and then runs
 * SpawnObject. SpawnObject brightens and enlarges the portal, plays a sound after one second,
 * instantiates the wave and restores the idle look. An endless spawner that called Initialize
 * receives each spawned object, and a callback after each full wave.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;
using UnityEngine.Events;
using TMPro;

public class EnemyPortal : MonoBehaviour, IEntitySpawner
{
    [Header("*Variables to adjust*")]
    public GameObject spawnee;
    public bool goFasterEachIteration;
    public float spawnDelay;
    public Transform detectionRadiusCenterPoint;
    public float distanceToStartSpawning;
    public bool initialSpawnDelayEnabled;
    public float initialSpawnDelay;

    [Header("*Information*")]
    public float distanceFromPlayer;
    public bool stopSpawning;
    public bool inRange;
    /// <summary>
    /// Static, so every portal shares it. Each portal's Start resets it to false, and while it is
    /// true Update does nothing.
    /// </summary>
    public static bool levelCompleted;
    public string survivalModeScene;
    UnityEngine.SceneManagement.Scene scene;
    public string spawneeName;
    //reference variables
    public Player player;
    public EnemyCounter enemyCounter;
    public GameObject bulletCounterino;
    public SpriteRenderer sprite;
    public GameObject spawnParticles;
    public ParticleSystem rayParticle;
    private float normalAlpha = 1f;
    private float mediumAlpha = 0.5f;
    [HideInInspector]
    public float spawnTime;
    //sounds
    bool switcherino = false;

    public EventReference regularSpawnSound;
    public EventReference megaSpawnSound;
    [SerializeField] private GameObject objectForSound;

    Color spriteColor;
    /// <summary>
    /// Stays false during StartSetup's two seconds; until then callSpawnObjectWithCooldown returns
    /// without waiting or spawning.
    /// </summary>
    bool ready;

    // Set when an endless spawner opened this portal: it tracks each wave and hears when it ends.
    endlessSpawner owner;
    System.Action onSpawnCompleted;

    public void Initialize(endlessSpawner _owner, System.Action _onSpawnCompleted)
    {
        owner = _owner;
        onSpawnCompleted = _onSpawnCompleted;
    }

    void Awake(){
        scene = SceneManager.GetActiveScene();
        ready = false;
    }
    void Start()
    {
        rayParticle.Stop();
        //reset variables
        stopSpawning = false;
        levelCompleted = false;
        spriteColor = sprite.color;
        ChangeAlphaColor(mediumAlpha);
        SetLocalScale(new Vector2(1.2f, 1.2f));

        //set reference stuff
        player = GameObject.Find("Player").GetComponent<Player>();
        enemyCounter = GameObject.Find("LevelLoader").GetComponent<EnemyCounter>();
        bulletCounterino = GameObject.FindGameObjectWithTag("bulletCounterObject");

        //start spawning
        switcherino = true;
        distanceFromPlayer = Vector2.Distance(transform.position, player.transform.position);

        StartCoroutine(StartSetup());
    }
    void Update()
    {
        if (!levelCompleted){
            distanceFromPlayer = Vector2.Distance(detectionRadiusCenterPoint == null ? transform.position : detectionRadiusCenterPoint.position, player.transform.position);

            //inRange variable
            inRange = distanceFromPlayer < distanceToStartSpawning;

            // Once ready, the coroutine clears switcherino and sets it back only after starting
            // SpawnObject, so only one cooldown runs at a time.
            if (switcherino == true && stopSpawning == false ){
                StartCoroutine(callSpawnObjectWithCooldown());
            }

            // Computed after the check above, so it takes effect from the next frame. Spawning
            // stops only when the count exceeds the maximum, not when it equals it.
            stopSpawning = enemyCounter.currentNumberOfEnemies > enemyCounter.maxNumberOfEnemies || Player.dead || !inRange || levelCompleted;
        }
    }

    public IEnumerator callSpawnObjectWithCooldown(){
        if (ready){
            switcherino = false;
            // Used once: zeroing it means later iterations wait only spawnDelay.
            if(initialSpawnDelayEnabled && !stopSpawning && initialSpawnDelay > 0){
                yield return new WaitForSeconds(initialSpawnDelay);
                initialSpawnDelay = 0f;
            }
            yield return new WaitForSeconds(spawnDelay);
            StartCoroutine(SpawnObject());
            switcherino = true;
            // For example, starting at 6 the waits go 6, 5, 4, 3 and then stay at 3.
            if (goFasterEachIteration == true && spawnDelay > 3) spawnDelay -= 1;
        }
    }
    
    public IEnumerator SpawnObject(){
        // Rechecked after the cooldown; a wave skipped here also skips onSpawnCompleted.
        if (!stopSpawning && !levelCompleted){
            //spawn particles
            rayParticle.Play();
            ChangeAlphaColor(normalAlpha);
            Instantiate(spawnParticles, transform.position, transform.rotation);
            SetLocalScale(new Vector2(1.7f, 1.7f));

            yield return new WaitForSeconds(1);


            // The survival scene plays one fixed event. Elsewhere the regular sound plays when
            // spawnee's name equals spawneeName, and the mega sound plays otherwise.
            if (scene.name == survivalModeScene){
                RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFXEndlessMode");
            }
            else{
                RuntimeManager.PlayOneShotAttached(spawnee.name == spawneeName ? regularSpawnSound : megaSpawnSound, objectForSound);
            }

            //spawns enemies
            for (int i = 0; i <= JourneyProgressionService.Instance.Loop; i++)
            {
                // The loop runs Loop + 1 times, 0.1 s apart, so Loop 0 spawns one object and Loop
                // 2 spawns three.
                GameObject spawned = Instantiate(spawnee, transform.position, transform.rotation);
                if (owner != null) owner.TrackEntity(spawned);
                Instantiate(spawnParticles, transform.position, transform.rotation);
                rayParticle.Stop();
                rayParticle.Clear();
                yield return new WaitForSeconds(0.1f);
            }
            ChangeAlphaColor(mediumAlpha);
            SetLocalScale(new Vector2(1.2f, 1.2f));
            onSpawnCompleted?.Invoke();
        }
    }

    /// <summary>
    /// Scaling the portal would move the child detection point, so its world position is saved and
    /// restored to keep the spawn radius centre fixed. Without one, only the scale is set.
    /// </summary>
    public void SetLocalScale(Vector3 scale)
    {
        if (detectionRadiusCenterPoint == null)
        {
            transform.localScale = scale;
            return;
        }
        Vector3 radHolder = detectionRadiusCenterPoint.position;
        transform.localScale = scale;
        detectionRadiusCenterPoint.position = radHolder;
    }

    /// <summary>
    /// Starts from the colour cached in Start, so only alpha changes and any other colour set on
    /// the sprite later is replaced.
    /// </summary>
    private void ChangeAlphaColor(float _alpha){
        spriteColor.a = _alpha;
        sprite.color = spriteColor;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(detectionRadiusCenterPoint == null ? transform.position : detectionRadiusCenterPoint.position, distanceToStartSpawning);
    }

    private IEnumerator StartSetup(){
        yield return new WaitForSeconds(2f);
        ready = true;
    }
}
