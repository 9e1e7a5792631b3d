using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class frameFreezeEffect : MonoBehaviour
{
    [Header("Variables to adjust")]
    public float pauseDuration;

    public void frameFreeze(){
        StartCoroutine(PauseForSeconds(pauseDuration));
    }

    IEnumerator PauseForSeconds(float pauseDuration)
    {
        // Normal time scale to restore afterwards.
        float originalTimeScale = 1f;

        // Freeze time by setting the time scale to zero.
        Time.timeScale = 0f;

        // Wait for the specified pause duration.
        for (float t = 0; t < pauseDuration; t += Time.unscaledDeltaTime)
        {
            yield return null;
        }

        // Restore the time scale.
        Time.timeScale = originalTimeScale;
    }
}
