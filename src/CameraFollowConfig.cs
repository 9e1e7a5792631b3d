/*
 * Serializable tuning values: per-axis player speed ranges, horizontal and vertical magnitudes
 * with separate rigidbody variants, and two switches.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraFollowConfig
{
	public float playerSpeedHorzMin;

	public float playerSpeedHorzMax;

	public float playerSpeedVertMin;

	public float playerSpeedVertMax;

	public float horzMagnitude;

	public float vertMagnitude;

	public float rbHorzMagnitude;

	public float rbVertMagnitude;

	public float rbNVertMagnitude;

	public bool adjustByRigidbody;

	public bool enableVisualComps;
}
