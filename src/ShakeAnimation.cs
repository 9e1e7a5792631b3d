/*
 * Jitters the object around the world position it had in Awake, using Perlin noise on unscaled
 * time, so it keeps shaking while time is frozen.
 */
using UnityEngine;

public class ShakeAnimation : MonoBehaviour
{
    [SerializeField]
    private float shakeSpeed = 1f;
    [SerializeField]
    private float shakeFactor = 0.1f;
    private Vector3 originalPosition;

    void Awake()
    {
        originalPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        float moveX = Mathf.PerlinNoise(Time.unscaledTime * shakeSpeed, 0);
        float moveY = Mathf.PerlinNoise(0, Time.unscaledTime * shakeSpeed);
        transform.position = originalPosition + new Vector3(moveX, moveY, 0) * shakeFactor;
    }
}
