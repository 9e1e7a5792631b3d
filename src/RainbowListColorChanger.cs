/*
 * Cycles a SpriteRenderer through colours taken from one of several palettes, and index chooses
 * the palette. While enabled, a coroutine picks a new random colour from the palette and waits
 * that palette's rate in real time before the next pick. Because the lookup happens on every pick
 * and every wait, changing index switches the palette at the next step. The sprite image can also
 * be swapped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RainbowListColorChanger : MonoBehaviour
{
    [SerializeField]
    public List<TintColors> TintColors2;
    private SpriteRenderer sprite;
    private Coroutine changeColors;
    public int index { get; set; }


    private void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        changeColors = StartCoroutine(ChangeColorsCoroutine());
    }

    private void OnDisable()
    {
        StopCoroutine(changeColors);
    }
    IEnumerator ChangeColorsCoroutine()
    {

        while (enabled)
        {
            // set colors
            this.sprite.color = GetRandomColor(this.sprite.color, 5);
            // Realtime waiting keeps the cycle running while the game's time scale is zero.
            yield return new WaitForSecondsRealtime(this.TintColors2[index].rate);
        }
    }

    private Color GetRandomColor(Color _color, int _maxAttempts)
    {
        // Redraws up to _maxAttempts more times when the pick equals the current colour. After 5
        // retries a repeat is accepted. With one colour in the palette, that colour is always
        // returned.
        Color c = TintColors2[index].colors[Random.Range(0, TintColors2[index].colors.Count)];
        if (c == _color && _maxAttempts > 0)
        {
            return GetRandomColor(_color, --_maxAttempts);
        }
        return c;
    }

    public void ChangeSprite(Sprite _sprite)
    {        
        sprite.sprite = _sprite;
    }
}
