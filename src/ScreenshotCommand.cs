/*
 * Exposes a public Handle_OnCommand method, which takes no action when called.
 */
using UnityEngine;

public class ScreenshotCommand : MonoBehaviour
{
    public void Handle_OnCommand()
    {
    }
}
