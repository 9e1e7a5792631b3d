/*
 * Switches the referenced virtual camera object on for focus and off to release it.
 */
using UnityEngine;

public class VCamControl : MonoBehaviour
{
    public GameObject vCam;

    public void RequestFocus()
    {
        vCam.SetActive(true);
    }
    public void ReleaseFocus()
    {
        vCam.SetActive(false);
    }
}
