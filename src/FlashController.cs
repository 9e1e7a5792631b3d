/*
 * Drives a sprite panel through colour steps. Each step fades or snaps to a target colour over a
 * global or per-step duration and sets the panel's sorting layer and order. StartFlashLoop repeats
 * the loop list until another start call bumps the shared animKey. StartFlashBreak plays the break
 * list once and then hides the panel. Both coroutines read the panel's current colour as each
 * step's start, so a step blends from wherever the last one stopped.
 */
using System.Collections;
using UnityEngine;

public class Flash : MonoBehaviour
{
    public SpriteRenderer panel; // The colored panel with a Renderer
    public System.Collections.Generic.List<ColorConfig> loopColors;
    public System.Collections.Generic.List<ColorConfig> breakColors;
    public float globalDuration;
    public bool useGlobalDuration = true;

    /// <summary>
    /// Each start call increments this. A running loop compares its captured copy against it after
    /// every frame and stops once they differ. Being a byte, it wraps from 255 to 0.
    /// </summary>
    byte animKey = 0;

    public void StartFlashLoop(System.Action _callback = null)
    {
        byte key = (byte)(animKey + 1);
        animKey = key;
        StartCoroutine(LoopSequence(_callback, key));
    }
    public void StartFlashBreak(System.Action _callback = null)
    {
        byte key = (byte)(animKey + 1);
        animKey = key;
        StartCoroutine(BreakSequence(_callback, key));
    }

    private IEnumerator LoopSequence(System.Action _callback, byte _key)
    {
        panel.enabled = true;
        // The callback runs as soon as the sequence begins, not when it ends.
        _callback?.Invoke();

        for (int i = 0; i < loopColors.Count; i++)
        {
            float elapsedTime = 0f;

            Color startColor = panel.color; // Current color of the panel
            Color targetColor = loopColors[i].color;
            float duration = globalDuration;

            if (!useGlobalDuration)
            {
                duration = loopColors[i].duration;
            }

            panel.sortingLayerID = SortingLayer.NameToID(loopColors[i].sortingLayerName);
            panel.sortingOrder = loopColors[i].sortingOrder;

            // With a duration of zero or less the loop body never runs, so that step only changes
            // sorting and leaves the colour as it was.
            while (elapsedTime < duration)
            {
                if (loopColors[i].instaChange)
                {
                    panel.color = targetColor;
                }
                else
                {
                    // Example: 0.25 s into a 0.5 s step, the panel sits halfway between the start
                    // and target colours.
                    panel.color = Color.Lerp(startColor, targetColor, elapsedTime / duration);
                }


                elapsedTime += Time.deltaTime;

                yield return null;

                // This is checked right after the yield, so a newer start call ends this loop
                // within one frame.
                if (_key != animKey)
                    break;
            }

            if (_key != animKey)
                break;

            // End of the list, reset to the start
            if (i == loopColors.Count - 1)
            {
                // Setting i to -1 makes the for-increment restart the list at index 0 without
                // leaving the coroutine. A frame passes first, so steps of no length can't spin
                // within one frame.
                i = -1;
                yield return null;

                if (_key != animKey)
                    break;
            }
        }
    }

    private IEnumerator BreakSequence(System.Action _callback, byte _key)
    {
        panel.enabled = true;
        _callback?.Invoke();

        for (int i = 0; i < breakColors.Count; i++)
        {
            float elapsedTime = 0f;

            Color startColor = panel.color; // Current color of the panel
            Color targetColor = breakColors[i].color;
            float duration = globalDuration;

            if (!useGlobalDuration)
            {
                duration = breakColors[i].duration;
            }

            panel.sortingLayerID = SortingLayer.NameToID(breakColors[i].sortingLayerName);
            panel.sortingOrder = breakColors[i].sortingOrder;

            while (elapsedTime < duration)
            {
                if (breakColors[i].instaChange)
                {
                    panel.color = targetColor;
                }
                else
                {
                    panel.color = Color.Lerp(startColor, targetColor, elapsedTime / duration);
                }

                elapsedTime += Time.deltaTime;
                
                yield return null;
            }

            // Snaps to the exact target, which covers both the last partial frame and steps with
            // no duration.
            panel.color = targetColor;

        }


        // Only the break sequence hides the panel; the loop leaves it enabled.
        panel.enabled = false;
    }
}

[System.Serializable]
public class ColorConfig
{
    public bool instaChange;
    public Color color;
    public float duration;

    public int sortingOrder;
    public string sortingLayerName;
}
