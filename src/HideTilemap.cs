/*
 * Fades this object's tilemap to fully transparent when a collider tagged as the player enters its
 * trigger. The fade is a coroutine that changes alpha over fadeDuration seconds, and a new entry
 * stops any running fade first so that only one fade writes the color at a time.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Collections;

public class HideTilemap : MonoBehaviour
{
    public float fadeDuration = 1f;

    private Tilemap tilemap;
    private Coroutine fadeCoroutine;
    private bool isFadingIn;

    private void Start()
    {
        tilemap = GetComponent<Tilemap>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(TagsConstants.PLAYER_TAG))
        {
            if (fadeCoroutine != null)
                StopCoroutine(fadeCoroutine);
            fadeCoroutine = StartCoroutine(FadeTo(0f));
        }
    }

    private IEnumerator FadeTo(float targetAlpha)
    {
        // The fade starts from the current alpha, so a restarted fade continues from partial
        // transparency instead of jumping back to opaque.
        float startAlpha = tilemap.color.a;
        float time = 0f;

        while (time < fadeDuration)
        {
            time += Time.deltaTime;
            float alpha = Mathf.Lerp(startAlpha, targetAlpha, time / fadeDuration);
            SetTilemapAlpha(alpha);
            yield return null;
        }

        // Mathf.Lerp clamps t, and this line sets the exact target even when fadeDuration is 0 and
        // the loop never runs.
        SetTilemapAlpha(targetAlpha);
        fadeCoroutine = null;
    }

    private void SetTilemapAlpha(float alpha)
    {
        Color color = tilemap.color;
        color.a = alpha;
        tilemap.color = color;
    }
}
