/*
 * Flickers a SpriteRenderer through random colours from TintColors. A coroutine polls every frame
 * and applies a new colour once rate seconds of unscaled time have passed, so the effect keeps
 * running while the game's time scale is zero. The loop ends once the component is disabled.
 */
using JetBrains.Annotations;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UIElements;

public class RainbowColorChanger : MonoBehaviour
{
    [SerializeField]
    public List<Color> TintColors;
    public float rate = .05f;
    public Color lastColor;
    public bool ignoreAlphaValue = false;
    private SpriteRenderer sprite;
    private float nextChangeTime;
    // Start is called before the first frame update
    void Start()
    {
        sprite = this.GetComponent<SpriteRenderer>();
        nextChangeTime = Time.unscaledTime + rate;
        StartCoroutine(ChangeColorsCoroutine());
    }

    private void OnEnable()
    {
        nextChangeTime = Time.unscaledTime + rate;
        StartCoroutine(ChangeColorsCoroutine());
    }

    private void OnDisable()
    {
        StopCoroutine(ChangeColorsCoroutine());
    }

    IEnumerator ChangeColorsCoroutine()
    {
        // Checks every frame instead of waiting, so the delay restarts from the moment of each
        // change.
        while (enabled)
        {
            if (Time.unscaledTime >= nextChangeTime)
            {
                ChangeColors();
                nextChangeTime = Time.unscaledTime + rate;
            }
            yield return null;
        }
    }

    public void ChangeColors()
    {
        Color newColor = lastColor;

        //pick a different color
        while (newColor == lastColor && TintColors.Count > 1 && TintColors.Exists(x => x != lastColor))
        {
            newColor = TintColors[Random.Range(0, TintColors.Count)];
        }

        if (ignoreAlphaValue == true)
        {
            // Keeps the sprite's current alpha, so fades applied elsewhere survive the colour
            // change.
            float alphaValue = sprite.color.a;
            newColor.a = alphaValue;
        }

        lastColor = newColor;
        sprite.color = newColor;
    }
}
