/*
 * Once the AI is initialized, picks a target each frame: the nearest collider on targetLayer
 * within detectionEnemyRadius, or the player when within detectionPlayerRadius, not stunned, and
 * at least as close as that collider. The target is null when neither applies.
 */
using UnityEngine;

public class FindClosestTarget : MonoBehaviour
{
	[SerializeField]
	private float detectionEnemyRadius = 10f;
	[SerializeField]
	private float detectionPlayerRadius = 10f;
	[SerializeField]
	private LayerMask targetLayer;
	[SerializeField] private PrilavelParaducksIAObject ia;
	public Transform playerObject;

	public Transform target { get; private set; }

	public bool isPlayerInRange;
	private Player playerScript;

	private void Awake()
	{
		// Assumes a Player exists in the scene.
		playerScript = FindObjectOfType<Player>();
		playerObject = playerScript.transform;
	}

	void Update()
	{
		if (ia.init)
		{
			FindClosestTargetInRange();
		}
	}

	private void FindClosestTargetInRange()
	{
		Collider2D[] _targets = Physics2D.OverlapCircleAll(transform.position, detectionEnemyRadius, targetLayer);
		// With no colliders found this stays infinite, so an in-range player always wins.
		float _closestDistance = Mathf.Infinity;
		Transform _closestTarget = null;

		foreach (Collider2D target in _targets)
		{
			float distance = Vector2.Distance(transform.position, target.transform.position);

			if (distance < _closestDistance)
			{
				_closestDistance = distance;
				_closestTarget = target.transform;
			}
		}

		float _playerDistance = float.PositiveInfinity;
		if (playerObject != null)
		{
			_playerDistance = Vector2.Distance(playerObject.position, transform.position);
			// Updated only when playerObject is set; otherwise the previous value remains.
			isPlayerInRange = _playerDistance <= detectionPlayerRadius && !playerScript.pmDuck.isStunned;
		}

		// Ties go to the player.
		if (isPlayerInRange && _playerDistance <= _closestDistance)
		{
			target = playerObject;
		}
		else
		{
			target = _closestTarget;
		}
	}
}
