/*
 * Drives a pooled 2D bullet by setting its Rigidbody velocity, bounces it off solid hits, and
 * hands it back to its ObjectPool when it hits a disco ball, an egg or an Enemy trigger.
 */
using UnityEngine;

public class BulletIA : MonoBehaviour
{
	public float maxSpeed {
		get {
			return bulletmaxspeed;
		}
	}

	[SerializeField] private Rigidbody2D rb;
	[SerializeField] private float speed;
	[SerializeField] private float bulletmaxspeed = 300;

	public int damage;
	public bool canKillPlayer = true;
	public int shootingForce;
	public SpriteRenderer sprite;

	public bool bounce = true;
	public TrailRenderer trail;
	public Collider2D[] colliders;
	public ParticleSystem collisionBulletParticles;

	public ObjectPool parentPool;

	/// <summary>
	/// Last launch direction; it is the incoming vector for reflection.
	/// </summary>
	private Vector2 direction;

	private bool reflect;

	public void Shoot(Vector2 _direction)
	{
		direction = _direction;
		rb.velocity = direction * speed;
	}

	private void OnCollisionEnter2D(Collision2D _collision)
	{
		// Set on every collision so that only ReturnPoolAndDisableReflec can stop the bounce that
		// follows.
		reflect = true;
		if( _collision.gameObject.CompareTag(TagsConstants.DISCOBALL_TAG) || _collision.gameObject.CompareTag(TagsConstants.EGG_TAG))
		{
			ReturnPoolAndDisableReflec(_collision.gameObject.tag);
		}
		if(reflect)
		{ 
			// Uses the first contact normal; the result is normalized, so speed stays the same
			// after each bounce.
			var dir = Vector2.Reflect(direction.normalized, _collision.contacts[0].normal).normalized;
			Shoot(dir);
		}
		
	}

	private void OnTriggerEnter2D(Collider2D hitInfo)
	{
		Enemy enemy = hitInfo.GetComponent<Enemy>();
		if (enemy != null)
		{
			enemy.TakeDamage(damage, transform.position);
			BulletReturnToPool();
		}
	}

	public void ReturnPoolAndDisableReflec(string _tag)
	{
		BulletReturnToPool();
		// Cleared after pooling, so OnCollisionEnter2D does not relaunch a bullet that was just
		// put away.
		reflect = false;
	}

	public void BulletReturnToPool()
	{
		collisionBulletParticles.Play();
		// Looked up from the parents on first use; the pool parents its instances under itself.
		if (parentPool == null)
		{
			parentPool = GetComponentInParent<ObjectPool>();
		}
		// AddToPool deactivates the bullet and queues it for reuse.
		parentPool.AddToPool(gameObject);
	}
}
