/*
 * Companion AI character that stays hidden, with physics off, until Initialize. Initialize plays
 * the spawn effects, waits for landing, sets FMOD parameters, releases the caller, and shows the
 * ducklings. While init is set, FixedUpdate either follows the player horizontally or, when the
 * player is stunned and close, walks toward the time machine; isChasing tells AIChain to draw the
 * chain and disables shooting. Movement sets velocity directly, jumps at obstacles, and adds extra
 * gravity when falling. Touching a Duckinator that is waiting for the AI blocks it and hands it
 * over for capture, which ends in Hide.
 */
using System;
using System.Collections;
using FMODUnity;
using UnityEngine;

public class PrilavelParaducksIAObject : MonoBehaviour
{
	[SerializeField] private Animator animator;
	[SerializeField] private ParticleSystem explosionParticles;
	[SerializeField] private Collider2D myCollider;
	[SerializeField] private groundedScript groundedScript;
	[SerializeField] private GameObject container;
	[SerializeField] private GameObject visual;
	[SerializeField] private GameObject aim;
	[SerializeField] private GameObject shield;
	[SerializeField] private Transform auxJump;
	[SerializeField] private FindClosestTarget m_findClosestTarget;

	[SerializeField] private ShootingSystem shootingSystem;
	[SerializeField] private GameObject objectForSound;
	[SerializeField] private GameObject[] ducklings;

	public float speed;
	/// <summary>
	/// Range that starts a chase; dragPlayerRangeOnGoing is the larger range that keeps a chase
	/// going.
	/// </summary>
	public float dragPlayerRange = 8;
	public float dragPlayerRangeOnGoing = 12;
	public float rangeToFollowPlayer;
	public float stopDistance = 2;
	public float jumpForce = 13f;
	public float fallMultiplier = 4;
	public float jumpDetectionDistance = 0.2f;
	public float chasingCooldown = 1f;
	public LayerMask obstacleLayers;
	public bool init { get; private set; }
	public bool IsActive;
	public bool isChasing;

	/// <summary>
	/// Invoked with true when initialization completes and with false on capture.
	/// </summary>
	public Action<bool> OnAIActive;

	private Player player;
	private GameObject portalPosition;

	/// <summary>
	/// True when facing left; it sets the ray direction and the sign of horizontalMovement.
	/// </summary>
	private bool isFlipped = false;

	private Rigidbody2D rb2D;
	private float horizontalMovement = 1;
	private float speedfactor = 1;
	private float initialMovementSpeed = 330;
	private bool isBlocked;
	private bool isJumping;

	private const string strIsShocking = "isShocking";
	private const string strIsWalking = "walking";
	private const string strIsGrounded = "grounded";



	private void Awake()
	{
		rb2D = GetComponent<Rigidbody2D>();
		player = FindObjectOfType<Player>();

		// true includes inactive objects in the search.
		shootingSystem = FindObjectOfType<ShootingSystem>(true);
		portalPosition = FindObjectOfType<TimeMachine>().gameObject;
		// Keeps init false and physics off, so the AI stays put until Init.
		SetupVariables(false);
	}

	private void Start()
	{
		shield.SetActive(false);
	}

	public void Initialize(Action _release)
	{
		StartCoroutine(Init(_release));
	}

	IEnumerator Init(Action _release)
	{
		container.SetActive(true);
		IsActive = true;
		// The visual stays off during the explosion and appears 0.1 s later.
		visual.SetActive(false);
		explosionParticles.Play();
		RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Duck/AIDrParaducksSpawnExplosion", objectForSound);

		yield return new WaitForSeconds(0.1f);

		RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Duck/AIDrParaducksSpawn", objectForSound);
		visual.SetActive(true);

		// Physics on so the AI falls; the next wait is for groundedScript to report landing.
		rb2D.simulated = true;
		
		yield return new WaitUntil(()=> groundedScript.isGrounded);
		RuntimeManager.StudioSystem.setParameterByName("MusicType", 8f);

		yield return new WaitForSeconds(0.5f);
		// The release callback runs before init is set.
		_release?.Invoke();
		EnableDucklings(true);
		init = true;
		OnAIActive?.Invoke(true);
		
		yield return new WaitForSeconds(3f);
		RuntimeManager.StudioSystem.setParameterByName("DuckwashAIPresentYesNo", 0);
	}

	public void Hide()
	{
		container.SetActive(false);
		IsActive = false;
		SetupVariables(false);
	}

	void FixedUpdate()
	{
		// isBlocked is set only on capture, so a captured AI stops acting and reports not chasing.
		if (isBlocked)
		{
			isChasing = false;
			return;
		}
		if (player.IsWaitingToDie)
		{
			animator.SetBool(strIsWalking, false);
			return;
		}

		if (init)
		{
			var dt = Time.deltaTime;
			isJumping = !groundedScript.isGrounded;
			animator.SetBool(strIsGrounded, groundedScript.isGrounded);
			// The previous value is passed in so the chase uses the wider keep-going range.
			isChasing = IsChasing(isChasing);
			var walking = isChasing;
			if (!isChasing)
			{
				walking |= HandleMovement(dt);
			}

			// Shooting is allowed only when not chasing.
			shootingSystem.allowedToShoot = !isChasing;
			if(isChasing) {
				MovementToPortal(dt);
			}
			animator.SetBool(strIsWalking, walking);
		}
	}

	private void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.CompareTag(TagsConstants.DUCKINATOR_TAG)) {
			Duckinator _duckinator = other.gameObject.GetComponent<Duckinator>();
			if(_duckinator != null && _duckinator.IsWaitingForAI) {
				RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Normal/PlayerDeadAIBot", objectForSound);
				isBlocked = true;
				init = false;
				OnAIActive?.Invoke(false);
				EnableDucklings(false);
				animator.SetBool(strIsWalking, false);
				animator.SetBool(strIsShocking, true);
				aim.SetActive(false);
				// The capture callback hides the AI once it finishes.
				_duckinator.CaptureIA(transform, ()=> Hide());
			}
		}else if(other.gameObject.CompareTag(TagsConstants.BULLET_TAG) || other.gameObject.CompareTag(TagsConstants.ENEMY_TAG)) {
			// Bullets or enemies turn the shield on; this class turns it off only in Start.
			shield.SetActive(true);
		}
	}
	bool IsChasing(bool _wasChasing)
	{
		// Chasing happens only while the player is stunned.
		if (!player.pmDuck.isStunned)
		{
			return false;
		}
		// Example at distance 10: already chasing, 10 ≤ 12 keeps it; not chasing, 10 ≤ 8 fails.
		float _distanceBetweenPlayer = Vector2.Distance(transform.position, player.transform.position);
		var chasingPlayer = false;
		if (_wasChasing)
		{
			chasingPlayer = _distanceBetweenPlayer <= dragPlayerRangeOnGoing;
		}
		else
		{
			chasingPlayer = _distanceBetweenPlayer <= dragPlayerRange;
		}

		return chasingPlayer;
	}
	bool HandleMovement (float _dt)
	{
		if (Vector2.Distance(transform.position, player.transform.position) <= rangeToFollowPlayer)
		{
			// Uses the AI's own y, so stopDistance compares horizontal distance only.
			Vector3 _playerPosition = new Vector3(player.transform.position.x, transform.position.y, 0);
			if (Vector2.Distance(transform.position, _playerPosition) > stopDistance)
			{
				Vector2 direction = (_playerPosition - transform.position).normalized;

				CheckAndFlip(direction);
				Move(_dt);

				return true;
			}
			else
			{

				//Clip Ia on air when collide with player
				if (rb2D.velocity.y < 0)
				{
					// With fallMultiplier 4, this adds three more gravities on top of the
					// Rigidbody's own while falling.
					rb2D.velocity += Vector2.up * Physics2D.gravity * (fallMultiplier - 1) * _dt;
				}
				animator.SetFloat("yVelocity", 0);
			}
		}

		return false;
	}

	void MovementToPortal(float _dt) {
		// Uses the AI's own y, so only the horizontal direction to the portal matters.
		Vector2 direction = (new Vector3(portalPosition.transform.position.x, transform.position.y, 0) - transform.position).normalized;
		CheckAndFlip(direction);
		Move(_dt);
	}

	void Move(float _dt)
	{
		Vector2 currentVelocity = rb2D.velocity;
		float movement = horizontalMovement
										 * _dt;
		// Example: facing right, dt 0.02 and speedfactor 1 give x velocity 0.02 × 330 = 6.6.
		movement *= initialMovementSpeed * Mathf.Pow(speedfactor, 0.4f);
		animator.speed = animator.speed * Mathf.Pow(speedfactor, 0.4f);

		Vector2 targetVelocity = new Vector2(movement, currentVelocity.y);

		// Jumps only when grounded and the ray finds an obstacle layer ahead.
		if (IsObstacleInFront() && !isJumping)
		{
			targetVelocity.y = jumpForce;
			RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Normal/NormalJumpAIBot", objectForSound);
		}

		rb2D.velocity = targetVelocity;

		if (rb2D.velocity.y < 0)
		{
			rb2D.velocity += Vector2.up * Physics2D.gravity * (fallMultiplier - 1) * _dt;
		}
		animator.SetFloat("yVelocity", rb2D.velocity.y);
		animator.SetBool(strIsWalking, true);
	}

	public bool IsObstacleInFront()
	{
		Vector2 direction = isFlipped ? Vector2.left : Vector2.right;

		// Ray from auxJump in the facing direction, jumpDetectionDistance long.
		RaycastHit2D hit = Physics2D.Raycast(auxJump.position, direction, jumpDetectionDistance);
		return hit.collider != null && IsInValidLayers(hit.collider.gameObject);
	}

	private bool IsInValidLayers(GameObject obj)
	{
		// Converts the layer index to a bit so it can be tested against the mask.
		int objLayerMask = 1 << obj.layer;
		return (objLayerMask & obstacleLayers) != 0;
	}

	void CheckAndFlip(Vector2 direction)
	{
		// Flips only when the direction opposes the current facing; zero x never flips.
		if (direction.x < 0 && !isFlipped || direction.x > 0 && isFlipped)
		{
			Flip();
		}
	}

	void Flip()
	{
		// Flip visual
		isFlipped = !isFlipped;
		Vector3 _visualScale = visual.transform.localScale;
		_visualScale.x *= -1;
		visual.transform.localScale = _visualScale;

		if (isFlipped)
		{
			horizontalMovement = -1;
			// The aim shifts 0.2 units toward the new facing side on every flip.
			aim.transform.position += Vector3.left * 0.2f;
		}
		else
		{
			horizontalMovement = 1;
			aim.transform.position += Vector3.right * 0.2f;
		}
	}

	private void SetupVariables(bool _enable)
	{
		init = _enable;
		rb2D.simulated = _enable;
	}

	public void SetDucklingsPosition (Vector3 _pos) {
		foreach (var item in ducklings)
		{
			item.transform.position = _pos;
		}
	}

	private void EnableDucklings (bool _enable) {
		foreach (var item in ducklings)
		{
			item.SetActive(_enable);
		}
	}
}
