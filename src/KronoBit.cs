/*
 * A kronit pickup that flies to the player's gun tip or to the time machine and charges whichever
 * one it reaches. Every frame, Update latches range flags and moves the bit toward its target.
 * Within pickupDistance it charges the target, counts the collection and destroys itself. The time
 * machine takes priority once the bit is ready, 0.5 seconds after Start; absorption by the player
 * can begin before then. Fake bits skip all of this.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class KronoBit : MonoBehaviour {

    /// <summary>
    /// Set by readyToBeAbsorbed; it gates only absorption into the time machine.
    /// </summary>
    private bool ready = false;

    public float minScale;
    public float maxScale;

    public float value;
    private float distanceFromPlayer;
    private float distanceFromTimeMachine;
    public float moveSpeed;

    public float absorbDistanceTimeMachine;
    /// <summary>
    /// Static, so one value is shared by every kronit.
    /// </summary>
    public static float absorbDistancePlayer = 2;

    public float pickupDistance;

    private GameObject player;
    private Player playerScript;
    private Transform GunTipTransform;

    private GameObject timeMachine;
    private TimeMachine timeMachineScript;
    public PolygonCollider2D colliders;
    public Rigidbody2D rb;

    /// <summary>
    /// Once set, these flags are never cleared in this class, so a bit keeps flying toward its
    /// chosen target.
    /// </summary>
    private bool inRangeOfPlayer;
    private bool inRangeOfTimeMachine;

    [SerializeField]
    private GameObject objectForSound;
    private bool hasAbsorbedToPlayerSoundPlayed;
    private bool hasAbsorbedToTimeMachineSoundPlayed;

    public bool fake;

    void Start(){

        player = GameObject.FindGameObjectWithTag("Player");
        playerScript = player.GetComponent<Player>();

        //look for time machine script
        timeMachine = GameObject.FindGameObjectWithTag("TimeMachine");
        timeMachineScript = timeMachine.GetComponent<TimeMachine>();

        if (!playerScript.isInHubWorld)
        {
            // The spawn sound is skipped in the hub world.
            RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Kronits/KronitsSpawnAndCollision", objectForSound);
        }
        hasAbsorbedToPlayerSoundPlayed = false;
        hasAbsorbedToTimeMachineSoundPlayed = false;

        //count down to allow the movement towards the player\time machine
        StartCoroutine(readyToBeAbsorbed());

        // These are fetched again here, replacing any references assigned in the inspector.
        colliders = GetComponent<PolygonCollider2D>();
        rb = GetComponent<Rigidbody2D>();

        // Player distances are measured to the gun tip, not to the player's position.
        GunTipTransform = player.GetComponent<PlayerAimGun>().aimGunEndPointTransform;
    }

    void Update(){

        if (!fake){
            distanceFromPlayer = Vector2.Distance(transform.position, GunTipTransform.position);

            // The player range latches only while the bit is not already heading to the time
            // machine.
            if (distanceFromPlayer < absorbDistancePlayer && !inRangeOfPlayer && !inRangeOfTimeMachine)
            {
                inRangeOfPlayer = true;
            }

            distanceFromTimeMachine = Vector2.Distance(transform.position, timeMachine.transform.position);

            // The time machine can capture the bit only while its soul range is active.
            if (timeMachineScript != null && distanceFromTimeMachine < absorbDistanceTimeMachine && !inRangeOfTimeMachine && timeMachineScript.SoulRangeIsActivated)
            {
                inRangeOfTimeMachine = true;
            }

            // Once the bit is in time machine range and ready, the time machine wins even if the
            // player is also in range.
            if (inRangeOfTimeMachine && ready)
            {
                AbsorbToTimeMachine();
            }
            else{
                if(inRangeOfPlayer)
                AbsorbToPlayer();
            }

            // The time machine pickup is checked first; the player branch below runs only when the
            // bit is not within pickup distance of the time machine.
            if (distanceFromTimeMachine <= pickupDistance)
            {
                //charge
                
                if (timeMachineScript != null)
                {
                    if(timeMachineScript.SoulRangeIsActivated)
                    {
                        // The value is rounded first, so 2.6 charges 3.
                        timeMachineScript.chargeEnergyWithKronos(Mathf.RoundToInt(value));
                        hasAbsorbedToTimeMachineSoundPlayed = false;
                        RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Kronits/KronitsAbsorbedByTimeMachineAscChime", objectForSound);
                        GameStateService.Instance.KronitsCollected();
						Destroy(this.gameObject);
                    } 
                    else if (timeMachineScript.isCharged)
                    {
                        hasAbsorbedToTimeMachineSoundPlayed = false;
                        Destroy(this.gameObject);
                    }
                }
                
            }
            else if (distanceFromPlayer <= pickupDistance && !inRangeOfTimeMachine)
            {
				//charge
                Player playerScript = player.GetComponent<Player>();
                if (playerScript != null)
                {
                    // For example, a value of 2.4 rounds to 2 and gives 20, plus 5 per DruidDuck
                    // upgrade stack; with 2 stacks the charge is 30.
                    playerScript.chargeEnergyWithKronos(Mathf.RoundToInt(value)*10 + 5 * GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_27_DruidDuck));
                    hasAbsorbedToPlayerSoundPlayed = false;
                    GameStateService.Instance.KronitsCollected();
					Destroy(this.gameObject);
                }
                
            }
        }
    }

    public void AbsorbToPlayer(){
        // The bit shrinks to half scale while flying to the player; AbsorbToTimeMachine uses full
        // scale instead.
        transform.localScale = new Vector3(0.5f, 0.5f, 1);
        inRangeOfPlayer = true;
        // MoveTowards never overshoots, so the bit settles on the gun tip until the pickup
        // distance check catches it.
        transform.position = Vector2.MoveTowards(transform.position, GunTipTransform.position, moveSpeed * Time.deltaTime);
        // Physics is disabled so that only MoveTowards moves the bit and it cannot collide on the
        // way.
        colliders.enabled = false;
        rb.simulated = false;
        // The flag makes the sound play once per approach rather than every frame.
        if (!hasAbsorbedToPlayerSoundPlayed)
        {
            RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Kronits/KronitsAbsorbedByPlayer", objectForSound);
            hasAbsorbedToPlayerSoundPlayed = true;
        }
    }

    public void AbsorbToTimeMachine(){
        inRangeOfTimeMachine = true;
        transform.localScale = new Vector3(1,1,1);
        transform.position = Vector2.MoveTowards(transform.position, timeMachine.transform.position, moveSpeed * Time.deltaTime);
        colliders.enabled = false;
        rb.simulated = false;
        if (!hasAbsorbedToTimeMachineSoundPlayed)
        {
            RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Kronits/KronitsAbsorbedByTimeMachine", objectForSound);
            hasAbsorbedToTimeMachineSoundPlayed = true;
        }
    }

    public IEnumerator readyToBeAbsorbed(){
        yield return new WaitForSeconds(0.5f);
        ready = true;
    }
}
