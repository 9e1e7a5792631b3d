/*
 * Listens for player fuel changes, mirrors the fuel value in a text field, and plays one-shot
 * sounds on reaching full, on dropping to or below the depletion threshold, and when fuel starts
 * rising again after falling. The was* flags carry state between events so that each sound plays
 * only on a transition.
 */
using FMODUnity;
using TMPro;
using UnityEngine;

public class SlowMoFuelScript : MonoBehaviour
{
    public TextMeshProUGUI energyText;
    Player player;

    private bool wasFull;
    private bool wasDepleted;

    private float depleteThresholdValue = 5f;
    private float previousEnergy;
    private bool wasDecreasing;
    void Start()
    {
        // Starting as full means no charged sound plays if fuel is already at max at first.
        wasFull = true;
        player = FindObjectOfType<Player>();
        player.OnFuelChanged += Handle_OnFuelChanged;
    }

    private void OnDestroy()
    {
        if (player != null)
        {
            player.OnFuelChanged -= Handle_OnFuelChanged;
        }
    }

    private void Handle_OnFuelChanged()
    {

        if (energyText != null)
        {
            energyText.text = player.fuelState.currentFuel.ToString();
        }

        // Exact equality with max; returns early, so the decreasing flag keeps its last value.
        if (player.fuelState.currentFuel == player.fuelState.maxFuel)
        {
            if (!wasFull)
                PlaySFX_Charged();

            wasFull = true;
            previousEnergy = player.fuelState.currentFuel;
            return;

        }
        else if (player.fuelState.currentFuel <= depleteThresholdValue)
        {
            // Plays once per dip; wasDepleted only clears when a later event falls through to the
            // general case above 5.
            if (!wasDepleted)
                PlaySFX_Depleted();

            wasDepleted = true;
            wasFull = false;
            previousEnergy = player.fuelState.currentFuel;
            return;
        }

        // Charging means fuel rose since the last event while neither power is in use.
        bool isCharging = !player.IsUsingSlowMoPower && !player.IsUsingGlitchPower && (player.fuelState.currentFuel - previousEnergy > 0f);

        if (isCharging)
        {
            // Only the switch from falling to rising plays the sound. For example, 40 to 35 sets
            // decreasing, then 35 to 36 plays it, and 36 to 37 stays silent.
            if (wasDecreasing)
            {
                PlaySFX_Charging();
            }
        }
        wasFull = false;
        wasDepleted = false;
        wasDecreasing = !isCharging;
        previousEnergy = player.fuelState.currentFuel;
        return;
    }

    [EditorUtils.Button]
    public void PlaySFX_Charged() => RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/NormalGun_ChargingNew_Finished", Vector3.zero);
    [EditorUtils.Button]
    public void PlaySFX_Charging() => RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/NormalGun_ChargingNew_Start", Vector3.zero);
    [EditorUtils.Button]
    public void PlaySFX_Depleted() => RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/NoEnergySlowMo", Vector3.zero);
}
