/*
 * Makes an enemy egg that appears after a delay, then either hatches a spawnee or breaks when hit.
 * Start caches the TimeMachine, subscribes to its OnCharged event, freezes and hides the body, and
 * starts Hatch. Hatch waits until the end of the frame plus spawnDelay, then restores physics and
 * replays the stored velocity as an impulse. After another timeToHatch seconds it calls HatchNow.
 * Die spawns an optional deathSpawn and an effect, destroys the egg and counts a kill; a charged
 * time machine removes the egg without counting a kill. OnDestroy unsubscribes so the event never
 * calls a destroyed egg.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class Egg : MonoBehaviour
{
    [Header("Variables to adjust")]
    public float timeToHatch;
    public GameObject spawneeToHatch;
    public GameObject deathSpawn;
    public bool spawnDeathSpawn;
    public float spawnDelay;

    [Header("Information")]
    public Animator animator;
    public GameObject deathEffect;
    public SpriteRenderer mySpriteRenderer;
    public CircleCollider2D myCircleCollider2D;
    public ParticleSystem crackparticles;
    [SerializeField]
    private EventReference regEggHatchSound;
    [SerializeField]
    private EventReference goldenEggHatchSound;

    public GameObject objectForSound;

    private Rigidbody2D rb;
    private Vector2 pendingForce;
    private TimeMachine timeMachine;
    private bool dead;

    private void Start()
    {
        timeMachine = FindObjectOfType<TimeMachine>();

        if (timeMachine != null)
        {
            timeMachine.OnCharged += Handle_OnTimeMachineCharged;
        }
        
        rb = GetComponent<Rigidbody2D>();
        
        // The velocity given by whoever instantiated the egg is captured here, before FreezeAll
        // stops it, so it can be replayed later.
        DectivateBeforeSpawnDelay();
        
        StartCoroutine(Hatch());
    }

    public void DectivateBeforeSpawnDelay()
    {
        pendingForce = rb.velocity;
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        myCircleCollider2D.enabled = false;
        mySpriteRenderer.enabled = false;
    }
    
    public void ActivateAfterSpawnDelay()
    {
        rb.constraints = RigidbodyConstraints2D.None;
        myCircleCollider2D.enabled = true;
        mySpriteRenderer.enabled = true;

        // An impulse changes velocity by force divided by mass. With mass 1 this restores the
        // captured velocity exactly; with mass 2 the egg moves at half that speed.
        rb.AddForce(pendingForce, ForceMode2D.Impulse);
    }
    
    public IEnumerator Hatch()
    {
        yield return new WaitForEndOfFrame();

        if (spawnDelay > 0)
        {
            yield return new WaitForSeconds(spawnDelay);
        }
        
        ActivateAfterSpawnDelay();
        
        yield return new WaitForSeconds(timeToHatch);
        HatchNow();
    }
    
    public void Die()
    {
        // Several hits in one frame break the egg only once.
        if (dead)
        {
            return;
        }
        dead = true;

        if (spawnDeathSpawn == true)
        {
            Instantiate(deathSpawn, transform.position, transform.rotation);
        }
        Instantiate(deathEffect, transform.position, transform.rotation);
        Destroy(this.gameObject);
        // Destroy takes effect at the end of the frame, so the kill is still reported after the
        // Destroy call.
        GameStateService.Instance.EnemiesKilled(1);
    }

    private void Handle_OnTimeMachineCharged() {
        // The handler is removed here as well as in OnDestroy; removing an already-removed
        // delegate from a C# event does nothing.
        timeMachine.OnCharged -= Handle_OnTimeMachineCharged;
        
        Destroy(this.gameObject);

    }

    private void OnDestroy() {
        if (timeMachine != null) {
            timeMachine.OnCharged -= Handle_OnTimeMachineCharged;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Collisions react only to bullets and giga lasers; the trigger handler below accepts more
        // damage sources.
        if (other.gameObject.GetComponent<BulletScript>()!=null) //Bullet
        {
            Die();
            // The bullet is removed even when an earlier hit already broke the egg.
            Destroy(other.gameObject.GetComponent<BulletScript>().gameObject);
        }
        else if(other.gameObject.CompareTag(TagsConstants.BULLET_GIGA_LASER_TAG)) //Giga laser
        {
            Die();
        }
    }

    public void HatchNow()
    {
        RuntimeManager.PlayOneShotAttached(regEggHatchSound, objectForSound);
        
        Instantiate(spawneeToHatch, transform.position, Quaternion.identity);
        crackparticles.Play();
        // The collider and sprite turn off at once so the egg cannot be hit while crackparticles
        // play. The object lasts one more second so the particles can finish.
        myCircleCollider2D.enabled = false;
        mySpriteRenderer.enabled = false;
        Destroy(this.gameObject, 1f);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.GetComponent<BulletScript>() != null) //Bullet
        {
            Die();
            Destroy(other.gameObject.GetComponent<BulletScript>().gameObject);
        }
        else if (other.gameObject.CompareTag(TagsConstants.BULLET_GIGA_LASER_TAG)) //Giga laser
        {
            Die();
        }
        else if (other.gameObject.CompareTag(TagsConstants.DISCOBALL_TRIGGER_TAG)) //Discoball
        {
            Die();
        }
        else if (other.gameObject.CompareTag(TagsConstants.BULLET_GIGA_LASER_TAG))
        {
            Die();
        }
        else if (other.gameObject.CompareTag(TagsConstants.RIFT_SLASHER_TAG))
        {
            Die();
        }
        else if (other.gameObject.CompareTag(TagsConstants.LIGHT_SABER_TAG))
        {
            Die();
        }
    }
}
