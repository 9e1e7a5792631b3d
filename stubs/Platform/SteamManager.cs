// Stand-in for the Steamworks wrapper SteamManager (no Steam client here, so it never initializes).
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    /// <summary>True once the Steam API has started; with no Steam client in this build it stays false.</summary>
    public static bool Initialized { get; private set; }
}
