/*
 * Moves a map pawn between node positions supplied by the controller and raises focus events
 * around travel. Initialize must run first, since Spawn does nothing without a controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TempPawn : MonoBehaviour, IAnimatablePawn
{
    public float m_TravelSpeed = 1f;

    public UnityEvent OnFocusRequest;
    public UnityEvent OnFocusRelease;

    private ProgressMapViewController controller;

    public void Initialize(ProgressMapViewController _controller)
    {
        OnFocusRelease?.Invoke();
        controller = _controller;
    }
    public void Spawn(int _nodeIdx)
    {
        if (controller == null)
            return;

        OnFocusRelease?.Invoke();

        transform.position = controller.GetNodePosition(_nodeIdx);
    }
    public void ExecuteTravel(int _fromIdx, int _toIdx, Action _releaseCallback)
    {
        Vector3 origin = controller.GetNodePosition(_fromIdx);
        Vector3 destination = controller.GetNodePosition(_toIdx);

        StartCoroutine(DoTravel(origin, destination, _releaseCallback));
    }


    private IEnumerator DoTravel(Vector3 _origin, Vector3 _destination, Action _releaseCallback)
    {
        float _eta = 0.0f;

        OnFocusRequest?.Invoke();

        do
        {
            yield return null;
            // Progress grows by frame time times speed, so at speed 2 the trip takes about 0.5 s.
            // The loop ends once progress passes 1.
            _eta += Time.deltaTime * m_TravelSpeed;
            transform.position = Vector3.Lerp(_origin, _destination, _eta);

        } while (_eta <= 1);

        // Lerp clamps, but the snap makes the final position exact before the callbacks run.
        transform.position = _destination;

        OnFocusRelease?.Invoke();
        _releaseCallback?.Invoke();
    }
}
