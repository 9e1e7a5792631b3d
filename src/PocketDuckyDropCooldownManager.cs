/*
 * Gives a shared drop cooldown of 12 seconds by default.
 */
using UnityEngine;

public static class PocketDuckyDropCooldownManager
{
    public static float cooldownDuration = 12f;
    private static float lastDropTime = float.NegativeInfinity;

    /// <summary>
    /// Checking also consumes the cooldown. A true result records the current time, and calls
    /// within the next 12 seconds return false. Because the starting time is negative infinity, the
    /// first call always succeeds.
    /// </summary>
    public static bool CanDropItem()
    {
        if (Time.time >= lastDropTime + cooldownDuration)
        {
            lastDropTime = Time.time;
            return true;
        }
        return false;
    }
}
