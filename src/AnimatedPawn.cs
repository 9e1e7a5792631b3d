/*
 * Moves the map pawn between node positions taken from the controller. A per-frame coroutine eases
 * the position along an animation curve while a jump animation and a moving sound play. Initialize
 * supplies the controller that Spawn and ExecuteTravel read. At the end of travel the pawn snaps
 * to the destination, the effects stop and the release callback runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AnimatedPawn : MonoBehaviour, IAnimatablePawn
{
    ProgressMapViewController controller;
    public PawnAnimator pawnAnimator;

    [SerializeField]
    private FMODUnity.EventReference pawnMovingSFX;
    private FMOD.Studio.EventInstance pawnMovingSFXInstance;

    public AnimationCurve curve;

    public UnityEvent OnFocusRequest;
    public UnityEvent OnFocusRelease;

    public float m_TravelSpeed = 1.0f;
    public float duration = 1f;

    private void Awake() {
        pawnMovingSFXInstance = FMODUnity.RuntimeManager.CreateInstance(pawnMovingSFX);
    }
    private void OnDestroy() {
        pawnMovingSFXInstance.release();
    }
    public void Initialize( ProgressMapViewController _controller )
    {
        controller = _controller;
    }

    public void Spawn( int _nodeIdx )
    {
        if (controller == null)
        {
            return;
        }

        transform.position = controller.GetNodePosition( _nodeIdx );
    }

    public void ExecuteTravel( int _fromIdx, int _toIdx, System.Action _releaseCallback )
    {
        Vector3 origin = controller.GetNodePosition( _fromIdx );
        Vector3 destination = controller.GetNodePosition( _toIdx );

        StartCoroutine( DoTravel( origin, destination, _releaseCallback ) );
    }

    IEnumerator DoTravel( Vector3 _origin, Vector3 _destination, System.Action _releaseCallback )
    {
        pawnAnimator.JumpAnim(true);
        pawnMovingSFXInstance.start();

        // Each frame _eta grows by deltaTime × m_TravelSpeed, so with speed 1 and duration 1 the
        // move lasts about one second; curve.Evaluate(_eta) picks the point between origin and
        // destination.
        float _eta = 0.0f;

        do
        {
            // Yielding first means the first position update happens on the next frame, with a
            // nonzero deltaTime.
            yield return null;
            _eta += Time.deltaTime * m_TravelSpeed;

            float updatedValue = curve.Evaluate( _eta );
            transform.position = Vector3.Lerp( _origin, _destination, updatedValue );

        }
        while (_eta <= duration);

        // The last pass can overshoot duration, so the exact destination is set here whatever the
        // curve's final value was.
        transform.position = _destination;

        pawnAnimator.JumpAnim(false);
        pawnMovingSFXInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        _releaseCallback?.Invoke();
    }


    [EditorUtils.Button]
    public void Jump()
    {
        pawnAnimator.JumpAnim(true);
    }

    [EditorUtils.Button]
    public void StopJump()
    {
        pawnAnimator.JumpAnim(false);
    }
}
