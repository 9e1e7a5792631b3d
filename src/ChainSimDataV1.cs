using System;

/// <summary>
/// Serializable so the chain's tuning can be set in the inspector of its owner.
/// </summary>
[Serializable]
public class ChainSimDataV1
{
	/// <summary>
	/// Radius of each link point.
	/// </summary>
	public float ballRad = 0.1f;

	/// <summary>
	/// Rest length of a link.
	/// </summary>
	public float lineRadius = 0.2f;

	/// <summary>
	/// Share of the velocity kept each step: 1 keeps all motion, 0 stops it.
	/// </summary>
	public float fric = 0.95f;

	/// <summary>
	/// Added to each point's y per second; negative pulls down.
	/// </summary>
	public float grav = -2f;

	/// <summary>
	/// Relaxation passes per update; more passes hold the links closer to their rest length.
	/// </summary>
	public int stiffness = 8;
}
