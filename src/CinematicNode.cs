using System;
using System.Collections;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;

public class CinematicNode: MonoBehaviour
{
	public CinematicNode nextNode;

	public GameObject vCam;

	public SpriteRenderer sRenderer;

	public float transitionDuration;

	public StudioEventEmitter emitter;
	
	/// <summary>
	/// Incremented on every entry and forced entry. A pending pipeline fires callbacks only if its
	/// key still matches. A byte wraps after 256, so a stale match needs 256 overlapping entries.
	/// </summary>
	private byte entryKey;
	
	public UnityEvent OnNodeEnter;
	
	public UnityEvent OnNodeExit;
	
	private Action<int> OnEntryReady;
	
	private int index;


	public void Initialize( int _index, float _transitionDuration, EventReference _event)
	{
		index = _index;
		transitionDuration = _transitionDuration;
		emitter.EventReference = _event;
	}

	// Called from the outside. Means "this node is ready to start its entry animation."
	public void ExecuteEntry( Action<int> _completionCallback )
	{
		OnEntryReady = _completionCallback;

		// "Cancel" any current entry of nodes.
		byte key = ++entryKey;

		// Start the entry of this node.
		StartCoroutine(EntryPipeline(key));
	}

	/// <summary>
	/// Older pipelines still finish their wait but end without invoking anything.
	/// </summary>
	private IEnumerator EntryPipeline(byte _key )
	{
		// Camera enter.
		vCam.SetActive(true);

		// Wait enter duration. Unity does NOT cancel waiting for time like actions using time.deltaTime as a "clock unit".
		yield return new WaitForSeconds( transitionDuration );

		// If no other entry has been performed, it means this is the valid entry.
		if( _key == entryKey )
		{
			OnEntryReady?.Invoke( index );

			OnNodeEnter?.Invoke();
		}
	}

	public void SetSprite( Sprite _sprite )
	{
		sRenderer.sprite = _sprite;
	}


	public void ForceEntry(Camera _camera)
	{
		// Cancel any current lerping action.
		entryKey++;
		
		// Disabling the virtual camera and snapping the real camera to its position skips the
		// blend entirely.
		vCam.gameObject.SetActive(false);
		_camera.transform.position = vCam.transform.position;

		// This is the callback stored by the last ExecuteEntry, and it is null if that was never
		// called.
		OnEntryReady?.Invoke( index );

		OnNodeEnter?.Invoke();
	}

	// Called from the outside. Means "this node is ready to start its leaving animation."
	public void ExecuteLeaving( Action<int> _completionCallback )
	{
		// No lerping anymore, simply disable the camera.
		vCam.SetActive( false );

		// Unlike entry, leaving does not store the callback. It runs at once, with no wait.
		if (_completionCallback != null)
			_completionCallback( index );


		// OnNodeExit.
		OnNodeExit?.Invoke();
	}
}
