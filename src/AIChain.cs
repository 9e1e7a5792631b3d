/*
 * Draws a chain from a pivot to the player, with its looping FMOD sound, while the AI object is
 * chasing and the player is alive. Each frame the chain root follows the pivot, and the chain
 * shows or hides when that state changes. The hook end then grows from the root to the player over
 * hookDuration and is fed to a ChainSimV1 whose point positions are copied into the link
 * transforms. After the hook lands, the points also move under the simulation and links collapse
 * as the player nears the root. Update relies on the simulator and renderer list built in Start.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

public class AIChain : MonoBehaviour {
	public Transform pivot;
	public List<Transform> links;
	public GameObject targetSpear;
	public GameObject targetBubble;
	public AnimationCurve hookCurve;
	public float hookDuration = 1f;
	public float collapseMinDistance;
	public float collapseMaxDistance = 3;

	[SerializeField] private ChainSimDataV1 simData;

	/// <summary>
	/// Replaced in Start by a simulator sized to links.Count.
	/// </summary>
	[SerializeField] private ChainSimV1 simulator;

	private PrilavelParaducksIAObject aiObject;
	private Player player;
	private SpriteRenderer[] renderers;
	private bool isActive;
	/// <summary>
	/// Seconds since the chain last turned on, capped at hookDuration; it drives how far the hook
	/// end has travelled.
	/// </summary>
	private float hookEta;

	[SerializeField] private GameObject objectForAIPlayerSound;
	[SerializeField] private GameObject objectForChainSound;
	[SerializeField] private EventReference chainSFXLoop;
	private EventInstance chainSFXLoopInstance;

	private void Awake()
	{
		// Created once here; Appear starts it, Disappear stops it and OnDestroy releases it.
		chainSFXLoopInstance = RuntimeManager.CreateInstance(chainSFXLoop);

	}

	private void OnDestroy()
	{
		chainSFXLoopInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		chainSFXLoopInstance.release();
	}
	void Start()
	{
		// Update reads aiObject and player without null checks, so both must be found here.
		aiObject = FindObjectOfType<PrilavelParaducksIAObject>();
		player = FindObjectOfType<Player>();

		simulator = new ChainSimV1(links.Count, simData);

		renderers = GetComponentsInChildren<SpriteRenderer>();
		isActive = false;
		// Hides every renderer and stops the loop; it also plays the deactivate one-shot when
		// objectForAIPlayerSound is set.
		Disappear();
	}

	void Update()
	{
		// The simulator works in local space with the root at zero, so the root must track the
		// pivot first.
		transform.position = pivot.position;
		var dt = Time.deltaTime;
		// if AI way to activate AND isnt it
		if ( (aiObject.isChasing && !Player.dead) != isActive ) {
			hookEta = 0;
			// disable chain
			if (isActive) {
				Disappear();
				simulator.Reset();
				isActive = false;
			}else {
				//Enable Chain
				Appear();
				isActive = true;
			}
		}

		if (isActive) {
			if (hookEta < hookDuration) {
				hookEta += Time.deltaTime;
				targetSpear.SetActive(true);
				targetBubble.SetActive(false);
			}else {
				hookEta = hookDuration;
				targetSpear.SetActive(false);
				targetBubble.SetActive(true);
			}

			// Player position relative to the root, in the same frame as the simulator.
			Vector3 targetPos = player.transform.position - transform.position;
			Vector2 ownPos = Vector2.zero;

			// With hookDuration 1 and hookEta 0.5 the hook end sits halfway between the root and
			// the player.
			float hookProgress = (hookEta/hookDuration);
			Vector2 realTargetPos = Vector2.Lerp(ownPos, targetPos, hookProgress);

			// Until the hook lands, only the line constraints run and points get no inertia or
			// gravity.
			bool updatePoints = hookEta >= hookDuration;
			simulator.UpdateSim(new Vector2(realTargetPos.x, realTargetPos.y), ownPos, updatePoints, dt);
			int toCollapse = 0;
			if (hookProgress > 0.99f) {
				toCollapse = GetLinksToCollapseForDistance(targetPos.magnitude);
			}
			// Called with 0 on other frames, which restores every line's rest length.
			simulator.CompactLinks(toCollapse);

			for (int i = 0; i < links.Count; i++ ){
				links[i].localPosition = simulator.GetPointPosition(i);
			}

			for (int i = 1; i < links.Count; i++ ){
				links[i].LookAt( links[i-1].position );
			}
			// Link 0 has no predecessor to face, so it copies link 1; this needs at least two
			// links.
			links[0].eulerAngles = links[1].eulerAngles;

			chainSFXLoopInstance.set3DAttributes(objectForChainSound.To3DAttributes());

		}
	}


	/// <summary>
	/// Example: min 0, max 3, 10 links, distance 1.5 gives InverseLerp 0.5 and floor(0.5 × 10) = 5
	/// collapsed links. Distances at or beyond max give 0, and distances at or under min give
	/// links.Count.
	/// </summary>
	private int GetLinksToCollapseForDistance (float _distance) {
		return Mathf.FloorToInt((1- (Mathf.InverseLerp(collapseMinDistance, collapseMaxDistance, _distance))) * links.Count); 
	} 


	private void Appear () {
		for (var i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = true;
		}

		if(objectForAIPlayerSound != null)
		{
			RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Normal/EnergyChain_Activate", objectForAIPlayerSound);
		}

		chainSFXLoopInstance.set3DAttributes(objectForChainSound.To3DAttributes());
		chainSFXLoopInstance.start();
	}

	private void Disappear () {
		for (var i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = false;
		}
		if(objectForAIPlayerSound != null)
		{
			RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Normal/EnergyChain_Deactivate", objectForAIPlayerSound);
		}

		chainSFXLoopInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
	}
}
