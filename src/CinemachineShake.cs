/*
 * Shakes the Cinemachine virtual camera on the same object for a set time, and is reached through
 * a static Instance that Awake sets. ShakeCamera sets the Perlin noise amplitude and starts a
 * timer, and Update counts the timer down and sets the amplitude back to zero when it runs out.
 */
using UnityEngine;
using Cinemachine;

public class CinemachineShake : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so the last one to wake is the one used.
    /// </summary>
    public static CinemachineShake Instance { get; private set; }
    private CinemachineVirtualCamera cinemachineVirtualCamera;
    private float shakeTimer;

    private void Awake()
    {
        Instance = this;
        cinemachineVirtualCamera = GetComponent<CinemachineVirtualCamera>();
    }

    public void ShakeCamera(float intensity, float time)
    {
        CinemachineBasicMultiChannelPerlin cinemachineBasicMultiChannelPerlin =
            cinemachineVirtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

        cinemachineBasicMultiChannelPerlin.m_AmplitudeGain = intensity;

        // A call during a shake replaces both the intensity and the remaining time; it does not
        // add to them.
        shakeTimer = time;
    }

    private void Update()
    {
        if (shakeTimer > 0)
        {
            shakeTimer -= Time.deltaTime;
            if (shakeTimer <= 0)
            {
                CinemachineBasicMultiChannelPerlin cinemachineBasicMultiChannelPerlin =
                    cinemachineVirtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

                cinemachineBasicMultiChannelPerlin.m_AmplitudeGain = 0;
            }
        }
    }
}
