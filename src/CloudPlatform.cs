using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudPlatform : MonoBehaviour
{

    /// <summary>
    /// Seconds used by the parameterless Disappear.
    /// </summary>
    public float cloudDuration = 8.0f;
    public void Disappear()
    {
        Disappear(cloudDuration);
    }

    public void Disappear(float duration)
    {
        StartCoroutine(FadeOutCoroutine(duration));
    }


    private IEnumerator FadeOutCoroutine(float duration)
    {

        // Takes the first SpriteRenderer found on this object or its children.
        SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();

        Color startingColor = spriteRenderer.color;
        float elapsedTime = 0.0f;
        Vector3 startingScale = transform.localScale;

        // Alpha falls from 1 and scale shrinks to half. At 2 s of 8, alpha is 0.75 and scale
        // 0.875. Alpha restarts at 1 whatever the sprite's original alpha was.
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;

            // Calculate the new alpha value
            float currentOpacity = 1.0f - (elapsedTime / duration);

            // Update the alpha value of the sprite color
            spriteRenderer.color = new Color(startingColor.r, startingColor.g, startingColor.b, currentOpacity);

            // Calculate the new scale factor
            float currentScaleFactor = Mathf.Lerp(1.0f, 0.5f, elapsedTime / duration);

            // Update the local scale of the platform
            transform.localScale = startingScale * currentScaleFactor;

            yield return null;
        }

        Destroy(gameObject);

    }
}
