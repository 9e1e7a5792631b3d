/*
 * Shows end credits that input can skip only after skipDelay seconds. A skip turns on the
 * curtains, and the curtains' animation-complete callback raises OnCinematicComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

[System.Serializable]
public class CreditConfig
{
    public CreditData[] lines;
}

public class CinematicCreditsController : MonoBehaviour
{
    public CreditConfig creditsConfig;
    public List<GameObject> creditsInstances;

    public GameObject curtainsRoot;

    public float skipDelay = 3;

    [Header("Events")]
    public UnityEvent OnCinematicComplete;

    private bool canSkip;

    /// <summary>
    /// Unity runs Start as a coroutine here, so skips are ignored until skipDelay seconds have
    /// passed.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(skipDelay);

        canSkip = true;
    }

    public void Handle_OnInputClicked()
    {
        if (!canSkip)
        {
            return;
        }

        curtainsRoot.SetActive(true);
    }

    public void Handle_OnCurtainsAnimComplete()
    {
        OnCinematicComplete?.Invoke();
    }
}
