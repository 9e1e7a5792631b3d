/*
 * Serializable holder for a player's current and maximum fuel values.
 */
using System;

[Serializable]
public class PlayerFuelState
{
    public const float initialMaxFuel = 100;

    /// <summary>
    /// Not clamped here; laser shots subtract their cost directly.
    /// </summary>
    public float currentFuel;
    public float maxFuel;

    public PlayerFuelState() { }
}
