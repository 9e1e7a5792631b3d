/*
 * Toggles one or two gate objects on and off. Awake matches them to the initial GateIsActivated
 * value, with no sound and no path refresh. Switch flips the state at most once per second and
 * plays the matching sound on each sound object present. ActivateGate and DeactivateGate mark AI
 * paths for refresh when scanPathOnChange is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class GateScript : MonoBehaviour
{
    public bool GateIsActivated;
    public GameObject gateObject;
    public GameObject gateObject2;
    public EventReference gateActivateSoundNew;
    public EventReference gateDeactivateSoundNew;
    [SerializeField] private GameObject objectForSound;
    [SerializeField] private GameObject objectForSound2;
    public bool cool = true;
    public bool scanPathOnChange = true;
    /// <summary>
    /// Static, so every gate shares it; each gate's Awake sets it to true.
    /// </summary>
    public static bool readyToScan;

    void Awake()
    {
        StartTheGates();
        cool = true;
        readyToScan = true;
    }

    public void StartTheGates()
    {
        if (GateIsActivated)
        {
            gateObject.gameObject.SetActive(true);
            GateIsActivated = true;
            // gateObject2 is optional; only gateObject is required.
            if(gateObject2 != null) gateObject2.gameObject.SetActive(true);
        }

        else if (!GateIsActivated)
        {
            gateObject.gameObject.SetActive(false);
            GateIsActivated = false;
            if(gateObject2 != null) gateObject2.gameObject.SetActive(false);
        }
    }

    public void Switch()
    {
        // cool is cleared here and restored by the coroutine one second later, and calls in
        // between are ignored. For example, two calls 0.5 s apart toggle the gate once.
        if (cool)
        {
            cool = false;
            StartCoroutine(runCooldownTime());
            if (GateIsActivated)
            {
                DeactivateGate();
                deactivateGateSound();
            }
            else if (!GateIsActivated)
            {
                ActivateGate();
                activateGateSound();
            }
        }
    }

    public IEnumerator runCooldownTime()
    {
        yield return new WaitForSeconds(1);
        cool = true;

    }

    /// <summary>
    /// Calling this directly, instead of Switch, changes the gate without the cooldown or any
    /// sound.
    /// </summary>
    public void ActivateGate()
    {
        gateObject.gameObject.SetActive(true);
        GateIsActivated = true;
        if(gateObject2 != null) gateObject2.gameObject.SetActive(true);

        if (scanPathOnChange)
        {
            AIPathRefreshService.Instance.SetFlagDirty();
        }
    }

    public void DeactivateGate()
    {
        gateObject.gameObject.SetActive(false);
        GateIsActivated = false;
        if (gateObject2 != null) gateObject2.gameObject.SetActive(false);

        if (scanPathOnChange)
        {
            AIPathRefreshService.Instance.SetFlagDirty();
        }
    }

    private void activateGateSound(){
        RuntimeManager.PlayOneShotAttached(gateActivateSoundNew, objectForSound);
        if (objectForSound2 != null)
            RuntimeManager.PlayOneShotAttached(gateActivateSoundNew, objectForSound2);
    }

    private void deactivateGateSound(){
        RuntimeManager.PlayOneShotAttached(gateDeactivateSoundNew, objectForSound);
        if (objectForSound2 != null)
            RuntimeManager.PlayOneShotAttached(gateDeactivateSoundNew, objectForSound2);
    }

}
