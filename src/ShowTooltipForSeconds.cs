/*
 * Shows the tooltip, refreshes its UI, and hides it after six seconds of scaled time; each call
 * starts its own timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowTooltipForSeconds : MonoBehaviour
{
    public GameObject tooltipObject;

    public void showTooltipForSeconds()
    {
        StartCoroutine(tooltipTimerAfterPicking());
    }
    public IEnumerator tooltipTimerAfterPicking()
    {
        tooltipObject.SetActive(true);
        tooltipObject.GetComponent<Tooltip>().SetUI();
        yield return new WaitForSeconds(6f);
        tooltipObject.SetActive(false);
    }
}
