/*
 * Destroys this container once it is empty: each ValidateChild call waits 0.3 seconds, then
 * destroys it if no children remain.
 */
using System.Collections;
using UnityEngine;

public class EnemyParent : MonoBehaviour
{
	public void ValidateChild () {
		StartCoroutine(ValidateCoroutine());
	}

	private IEnumerator ValidateCoroutine () {
		yield return new WaitForSeconds(0.3f);
		if (transform.childCount == 0) {
			Destroy(gameObject);
		}
	}
}
