/*
 * Spawns a kronit at a random spawn point every 5 to 10 seconds for as long as the spawner exists.
 * Each kronit gets its own coroutine that grows it from zero scale with gravity off, then turns
 * gravity back on.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class KronitSpawner : MonoBehaviour {
	public GameObject kronitPrefab;
	public Transform[] spawnPoints;

	private void Start(){
		StartCoroutine(SpawnKronit());
	}

	private IEnumerator SpawnKronit(){
		while (true){
			yield return new WaitForSeconds(Random.Range(5f, 10f));
            // The integer overload of Random.Range excludes the upper bound, so the index always
            // falls within the array.
            int index = Random.Range(0, spawnPoints.Length);
            var kronit = Instantiate(kronitPrefab, spawnPoints[index].position, Quaternion.identity);
            
			StartCoroutine(Grow(kronit));
		}
	}
	private IEnumerator Grow(GameObject kronit){
		float endTime = Time.time + 5;
		Vector3 originalScale = kronit.transform.localScale;
		var rb = kronit.GetComponent<Rigidbody2D>();
		rb.gravityScale = 0;
		// A destroyed kronit compares equal to null under Unity's object rules, which stops the
		// growth loop early.
		while (Time.time < endTime && kronit != null){
			// The span is 5 seconds but the divisor is 3, and Lerp clamps its factor. At the start
			// t is 5/3, so 1 - t is -2/3 and the scale is zero. It stays zero until 3 seconds
			// remain (t is 1), then grows to full size by the end (t is 0).
			float t = (endTime - Time.time) / 3;
			kronit.transform.localScale = Vector3.Lerp(Vector3.zero, originalScale, 1-t);
			yield return null;
		}
		// Gravity is restored only if the kronit still exists.
		if(kronit != null){
			rb.gravityScale = 1;
		}
	}
}
