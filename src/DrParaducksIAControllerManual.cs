/*
 * Places the hidden AI and its ducklings at the time machine, then spawns the AI either silently
 * at a given point or through a short presentation. The presentation switches the player to
 * cinematic mode, shows a focus camera, waits for the AI's Initialize to report completion, and
 * invokes a release callback a second after the camera turns off.
 */
using System;
using System.Collections;
using UnityEngine;

public class DrParaducksIAControllerManual : MonoBehaviour {
	[SerializeField] private GameObject IAGameObject;
	[SerializeField] private GameObject focusCamera;
	[SerializeField] private PrilavelParaducksIAObject prilavelParaducksIA;

	public Transform attractorPivot;

	private TimeMachine timeMachine;
	private Player player;

	public bool chaising => prilavelParaducksIA.isChasing;

	void Start() {
		player = FindObjectOfType<Player>();
		prilavelParaducksIA.Hide();

		timeMachine = FindObjectOfType<TimeMachine>();
		// The AI starts at the time machine.
		IAGameObject.transform.position = timeMachine.gameObject.transform.position;
		
		// set ducklings at portal position
		prilavelParaducksIA.SetDucklingsPosition(timeMachine.gameObject.transform.position);
	}

	public void SpawnAtPosition(Transform _spawnPos) {
		if(_spawnPos == null) {
			return;
		}
		IAGameObject.transform.position = _spawnPos.position;
		// Runs Initialize with no callback, so nothing waits for it here.
		prilavelParaducksIA.Initialize(null);
	}

	public void SpawnIA(Action _releaseCallback)
	{
		StartCoroutine(PresentationCoroutine(_releaseCallback));
	}

	IEnumerator PresentationCoroutine(Action _releaseCallback)
	{
		bool finish = false;
		player.TransformIntoMode(Player.PlayerMode.Cinematic);
		focusCamera.SetActive(true);
		yield return new WaitForSeconds(1);
		// Initialize calls this after the AI lands and half a second passes, which ends the
		// WaitUntil below.
		prilavelParaducksIA.Initialize(()=> { finish = true; });

		yield return new WaitUntil(()=> finish);
		focusCamera.SetActive(false);
		yield return new WaitForSeconds(1);
		_releaseCallback?.Invoke();
	}

	public Vector3 GetAIPosition () {
		// Returns the attractor pivot, not the AI's own transform.
		return attractorPivot.position;
	}

	public float GetDistanceToStop () {
		return prilavelParaducksIA.stopDistance;
	}
}
