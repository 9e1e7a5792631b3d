/*
 * Turns the pause virtual camera on and off through PauseMenu.OnPause, and reparents itself onto
 * the player with zero offset and unit scale.
 */
using UnityEngine;
using Cinemachine;

public class PauseVCamController : MonoBehaviour
{
    [SerializeField] private CinemachineVirtualCamera vCam;

    public bool m_IgnoreThisScene = false;

    private PauseMenu pauseMenu;
    private Player player;

    private void Start()
    {
        if (m_IgnoreThisScene) return;

        // true includes inactive objects, so a hidden pause menu is still found.
        player = FindObjectOfType<Player>(true);
        pauseMenu = FindObjectOfType<PauseMenu>(true);

        pauseMenu.OnPause += ToggleVCam;

        transform.parent = player.transform;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
    }

    public void ToggleVCam(bool _enabled)
    {
        if (vCam == null) return;

        vCam.gameObject.SetActive(_enabled);
    }
}
