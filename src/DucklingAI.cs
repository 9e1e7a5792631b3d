/*
 * Makes a duckling trail its target with a delay. On each unpaused frame it records the target's
 * position and time, and once the oldest sample is older than ducklingN/10 seconds it moves toward
 * that position, stopping one unit short.
 */
using System.Collections.Generic;
using UnityEngine;

public class DucklingAI : MonoBehaviour
{
	public Transform targetTransform;
	private Queue<Vector2> lastTargetPositions;
	private Queue<float> timestamps;
	public float ducklingN;
	public float currentTime;

	void Start()
	{
		lastTargetPositions = new Queue<Vector2>();
		timestamps = new Queue<float>();
	}

	void Update()
	{
		if (targetTransform.position.x > transform.position.x)
		{
			// Rotates 180° around Y to face a target on the right.
			transform.rotation = Quaternion.Euler(0, 180, 0);
		}
		else
		{
			transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		if (!(PauseMenu.GameIsPaused || PauseMenu.pickingUpgrade))
		{
			// Advances only while unpaused, so the delay counts play time.
			currentTime += Time.deltaTime;

			lastTargetPositions.Enqueue(targetTransform.position);
			timestamps.Enqueue(currentTime);

			// Example: ducklingN 3 gives a 0.3 s lag; only one sample is consumed per frame.
			if (timestamps.Count > 0 && currentTime - timestamps.Peek() > ducklingN / 10)
			{
				Vector2 positionToFollow = lastTargetPositions.Dequeue();
				timestamps.Dequeue();

				Vector2 direction = (positionToFollow - new Vector2(transform.position.x, transform.position.y)).normalized;

				// Aims one unit short of the recorded point along the approach direction, at up to
				// 20 units per second.
				transform.position = Vector2.MoveTowards(transform.position, positionToFollow - direction, Time.deltaTime * 20);
			}
		}
	}
}
