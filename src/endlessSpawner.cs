/*
 * Runs an endless-mode portal spawner. It grows targetTransform from smallSize to normalSize over
 * increaseDuration on Start or after StartScaleIncrease. When not controlled externally,
 * OpenEndlessPortal starts an initialCooldown timer. When the timer expires, the spawner pauses it
 * and spawns a portal prefab, whose IEntitySpawner receives this spawner and a completion callback
 * that restarts the timer at regularCooldown. Entities reported through TrackEntity can shorten
 * the wait to allDeadCooldown once all of them are gone. Spawning stops at portalSpawnedLimit or
 * while the static stopSpawningPortals flag is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;
using UnityEngine.UIElements;
using System.IO.IsolatedStorage;
using System.Collections.Generic;

public class endlessSpawner : MonoBehaviour
{
    public float increaseDuration = 0.5f; 
    public Vector3 smallSize = new Vector3(0.5f, 0.5f, 0.5f);
    public Vector3 normalSize = new Vector3(1f, 1f, 1f);
    
    private float elapsedTime;
    private bool isIncreasing;
    public bool controlledExternally;

    public float initialCooldown = 1f;
    public float allDeadCooldown = 4f;

    public GameObject Portalspawnee;
    public static bool stopSpawningPortals;
    public int portalSpawnedLimit;
    public int portalsSpawned;
    public int currentRound;

    public int SpawnPortalEveryXSeconds;
    private float regularCooldown;
    public float spawnerCooldown;
    
    
    public GameObject spawnPos;
    public Transform targetTransform;
    
    private List<GameObject> trackedEntities = new List<GameObject>();
    private bool cooldownPaused = true;
    private float eta = 0;
    private float cooldownTarget;

    private void Start() {
        elapsedTime = 0;
        isIncreasing = true;
        stopSpawningPortals = false;
        // For example, SpawnPortalEveryXSeconds 10 at GlobalLevel 5 gives 16 s between portals.
        regularCooldown = SpawnPortalEveryXSeconds + JourneyProgressionService.Instance.GlobalLevel * 1.2f;
    }
    
    void Update()
    {
        float deltaTime = Time.deltaTime;

        // Deactivating the GameObject stops Update entirely, including the timers.
        if (WeaponPickUp.levelCompleted) {
            gameObject.SetActive(false);
        }
        
        if (isIncreasing) {
            elapsedTime += deltaTime;
            // Clamp01 caps progress at 1 so the scale ends exactly at normalSize; with
            // increaseDuration 0.5, the scale is halfway at 0.25 s.
            float progress = Mathf.Clamp01(elapsedTime / increaseDuration);
            targetTransform.localScale = Vector3.Lerp(smallSize, normalSize, progress);
            if (progress >= 1f) {
                isIncreasing = false;
            }
        }
        
        // cooldownPaused starts true, so nothing is timed until OpenEndlessPortal or a
        // spawn-completion callback unpauses it.
        if (!controlledExternally && !cooldownPaused)
        {
            TrackUpdate(deltaTime);
            SpawnUpdate(deltaTime);
        }
    }

    private void SpawnUpdate(float _dt) {
        eta += _dt;
        if (eta >= cooldownTarget)
        {
            // The timer stays paused while the portal works and only Handle_OnSpawnCompleted
            // restarts it. If SpawnPortal spawns nothing, for example because the limit is
            // reached, the timer stays paused.
            cooldownPaused = true;
            SpawnPortal();
        }
    }

    private void TrackUpdate(float _dt)
    {
        // An empty list means nothing has been tracked yet rather than that everything died, so
        // the cooldown is left unchanged.
        if (trackedEntities == null || trackedEntities.Count == 0)
        {
            return;
        }
        
        for (int i = 0; i < trackedEntities.Count; i++)
        {
            // Destroyed Unity objects compare equal to null, so any entity still alive aborts the
            // shortcut.
            if (trackedEntities[i] != null) {
                return;
            }
        }

        // This can only shorten the wait. For example, with target 16 and eta 5, 11 s remain,
        // which is more than 4, so the next portal comes 4 s later; with 3 s left, the timer is
        // kept.
        if (cooldownTarget - eta > allDeadCooldown) {
            eta = 0f;
            cooldownTarget = allDeadCooldown;
        }
    }

    public void OpenEndlessPortal()
    {
        eta = 0;
        cooldownTarget = initialCooldown;
        cooldownPaused = false;
    }
    
    public void SpawnPortal()
    {
        if (!(stopSpawningPortals || Portalspawnee == null) && portalsSpawned < portalSpawnedLimit)
        {
            // The list is cleared at each spawn so only entities from the newest portal count.
            trackedEntities.Clear();
            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFXEndlessMode");
            IEntitySpawner spawnerReference = Instantiate(Portalspawnee, spawnPos.transform.position, transform.rotation).GetComponent<IEntitySpawner>();

            if (spawnerReference != null) {
                spawnerReference.Initialize(this, Handle_OnSpawnCompleted);
            }
            
            // The count rises even if the prefab lacks an IEntitySpawner, in which case no
            // callback arrives and the timer stays paused.
            portalsSpawned++;
        }
    }
    
    public void TrackEntity(GameObject _spawnedEntity) {
        trackedEntities.Add(_spawnedEntity);
    }

    private void Handle_OnSpawnCompleted() {
        eta = 0;
        cooldownTarget = regularCooldown;
        cooldownPaused = false;
    }

    public void StartScaleIncrease()
    {
        elapsedTime = 0;
        isIncreasing = true;
    }
}
