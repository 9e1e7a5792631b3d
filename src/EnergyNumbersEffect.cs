/*
 * Shows floating energy numbers at spawnPosition. TickEnergyRecharge uses the plus prefabs and
 * TickEnergyConsumed uses the minus ones, each switching to its big variant for larger amounts.
 */
using UnityEngine;
using DamageNumbersPro;

public class EnergyNumbersEffect : MonoBehaviour
{
    [SerializeField] private Transform spawnPosition;

    public DamageNumber numberPlusPrefab;
    public DamageNumber numberMinusPrefab;
    public DamageNumber numberPlusBigPrefab;
    public DamageNumber numberMinusBigPrefab;

    public void TickEnergyRecharge(int energyRecharged)
    {
        // Values of 30 or more use the big prefab; for example, 29 shows the regular number and 30
        // the big one.
        if (energyRecharged > 29)
        {
            numberPlusBigPrefab.Spawn(spawnPosition.position, energyRecharged);
        }
        else
        {
            numberPlusPrefab.Spawn(spawnPosition.position, energyRecharged);
        }
    }

    public void TickEnergyConsumed(int energyConsumed)
    {
        if (energyConsumed > 29)
        {
            numberMinusBigPrefab.Spawn(spawnPosition.position, energyConsumed);
        }
        else
        {
            numberMinusPrefab.Spawn(spawnPosition.position, energyConsumed);
        }
    }
}
