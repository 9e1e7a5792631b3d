/*
 * Moves a UI element back and forth between two anchored positions.
 */
using UnityEngine;

public class DNP_UIMove : MonoBehaviour
{
    public float frequency = 4;
    public Vector2 fromPosition;
    public Vector2 toPosition;

    private RectTransform rectTransform;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void FixedUpdate()
    {
        // The sine is remapped from -1..1 to a 0..1 lerp factor; at frequency 4, one round trip
        // takes 2π/4 ≈ 1.57 s.
        rectTransform.anchoredPosition = Vector2.Lerp(fromPosition, toPosition, Mathf.Sin(Time.time * frequency) * 0.5f + 0.5f);
    }

}
