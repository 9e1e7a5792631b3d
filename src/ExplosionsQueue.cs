/*
 * Processes queued objects one per frame, so chained explosions spread over successive frames
 * instead of resolving at once. Each dequeued GameObject gets one hit: an EnemyDemon or Cannon
 * takes 1 damage and has its CircleCollider2D re-enabled, while an Enemy runs chainExplode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionsQueue : MonoBehaviour
{
    public Queue explQueue;
    public string firstQueueName;
    // Start is called before the first frame update
    void Start()
    {
        explQueue = new Queue();
    }

    // Update is called once per frame
    void Update()
    {
        if (explQueue.Count > 0)
        {
            GameObject objectToTick = explQueue.Dequeue() as GameObject;

            // The as cast gives null for entries that are not GameObjects, and Unity's null check
            // also skips objects destroyed while they waited in the queue.
            if (objectToTick != null)
            {
                firstQueueName = objectToTick.name;

                if (objectToTick.TryGetComponent(out EnemyDemon mother))
                {
                    mother.TakeDamage(1);
                    objectToTick.GetComponent<CircleCollider2D>().enabled = true;
                }
                else if (objectToTick.TryGetComponent(out Cannon cannon))
                {
                    cannon.TakeDamage(1);
                    objectToTick.GetComponent<CircleCollider2D>().enabled = true;

                }
                else if (objectToTick.TryGetComponent(out Enemy enemy))
                {
                    enemy.chainExplode();
                }
            }
        }
    }
}
