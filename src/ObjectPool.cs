/*
 * Pre-creates totalInstances copies of objectReference under this transform and hands them out
 * from a queue, activating them on the way out and deactivating them on return. An empty queue
 * grows by another totalInstances.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	[SerializeField] private GameObject objectReference;
	[SerializeField] private int totalInstances;

	private Queue<GameObject> availableObjects = new Queue<GameObject>();
	/// <summary>
	/// Every instance ever created, so ReturnAllObjectsToPool can find the ones in use.
	/// </summary>
	private List<GameObject> allInstances = new List<GameObject>();

	private void Awake()
	{
		GrowPool();
	}

	private void GrowPool()
	{
		for (int i = 0; i < totalInstances; i++)
		{
			var instance = Instantiate(objectReference);
			instance.transform.SetParent(transform);
			AddToPool(instance);
			allInstances.Add(instance);
		}
	}

	public void AddToPool(GameObject instance)
	{
		// Deactivated before queueing, so queued objects are always inactive.
		instance.SetActive(false);
		availableObjects.Enqueue(instance);
	}

	public GameObject GetFromPool()
	{
		if (availableObjects.Count == 0)
			GrowPool();

		var instance = availableObjects.Dequeue();
		instance.SetActive(true);
		return instance;
	}

	public void ReturnAllObjectsToPool()
	{
		foreach (var instance in allInstances)
		{
			// Only active instances are queued, so objects already waiting are not queued twice.
			if (instance.activeSelf)
			{
				AddToPool(instance);
			}
		}
	}
}
