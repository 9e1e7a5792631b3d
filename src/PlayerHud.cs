using UnityEngine;

/// <summary>
/// Marks the root of the in-level HUD. Others find it to hide it (death screenshot, camera
/// intro) or scale it to zero (the HUD toggle cheat); it holds no state of its own.
/// </summary>
[DisallowMultipleComponent]
public class PlayerHud : MonoBehaviour
{
}
