/*
 * Switches an enemy between tangible and intangible on a timer, and changes its collider, animator
 * flag and sound parameter with each switch.
 */
using UnityEngine;
using FMOD;
using FMODUnity;


public class EnemyGhost : MonoBehaviour
{
	public float visibilityTime = 2f;
	public float invisibilityTime = 2f;
	public Collider2D enemyCollider;
	public Animator animator;
	private bool isVisible_;
	private float timer;
	public static string ANIMKEY_ISETHEREAL = "isEthereal";
	
	
	[Header("SFX")]
	[SerializeField] private GameObject objectForSound;
	[SerializeField] private EventReference ghostDuckIdleSFX;
	private FMOD.Studio.EventInstance ghostDuckIdleSFXInstance;
	private FMOD.Studio.EventInstance _enemyIdleSoundInstance;
	private bool isVisible {
		get {
			return isVisible_;
		}
		set {
			SetVisibility(value);
		}
	}

	void Update ()
	{
		UpdateTimer();
	}

	private void UpdateTimer () {
		if (timer <= 0f)
		{
			// The timer starts at 0, so the first frame makes the ghost visible; adding the period
			// instead of setting it carries any overshoot into the next phase.
			isVisible = !isVisible;
			timer += isVisible ? visibilityTime : invisibilityTime;
		}
		timer -= Time.deltaTime;
	}

	public void SetVisibility(bool visible) {
		// Read at each switch: Enemy starts its idle sound only once the player is near.
		_enemyIdleSoundInstance = objectForSound.GetComponent<Enemy>().enemyIdleSoundInstance;
		if (visible)
		{
			FMODUnity.RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Duck/GhostDuck_Phase_ToTangible", objectForSound);
			// The Enemy's idle sound gets 0 while tangible and 1 while intangible.
			_enemyIdleSoundInstance.setParameterByName("GhostEnemy_TangibleBool", 0.0f, false);
		}
		else
		{
			FMODUnity.RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Duck/GhostDuck_Phase_ToIntangible", objectForSound);
			_enemyIdleSoundInstance.setParameterByName("GhostEnemy_TangibleBool", 1.0f, false);
		}
		// Hits can only land while the ghost is visible, since the collider is off otherwise.
		enemyCollider.enabled = visible;
		animator.SetBool(ANIMKEY_ISETHEREAL, !visible);
		isVisible_ = visible;
	}
}
