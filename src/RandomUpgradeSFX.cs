/*
 * Plays a one-shot FMOD sound for a picked card. Upgrade cards are checked first and sound by
 * tier. World-item cards are checked only when the card has no upgrade. A card with neither plays
 * nothing.
 */
using FMODUnity;
using UnityEngine;

public class RandomUpgradeSFX : MonoBehaviour
{
    public void PlayTierSoundEffect(UpgradeCard card)
    {
        if (card.myUpgrade != null)
        {
            switch (card.myUpgrade.tier)
            {
                case UpgradeTier.S: // Super rare 
                    RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/PickSTierCard");
                    break;
                case UpgradeTier.A: // Rare
                    RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/PickATierCard");
                    break;
                case UpgradeTier.B: // More common
                    RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/PickBTierCard");
                    break;
                // Any tier other than S, A or B takes the C-tier sound.
                default: // C what we know, desu yo
                    RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/PickCTierCard");
                    break;
            }
        }
        else if (card.cardWorldItem != null)
        {
            // world1, world2 and world3 all play the S-tier sound. Any other world value plays the
            // D-tier sound.
            switch (card.cardWorldItem.world)
            {
                case Worlds.world1:
                    RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/PickSTierCard");
                    break;
                case Worlds.world2:
                    RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/PickSTierCard");
                    break;
                case Worlds.world3:
                    RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/PickSTierCard");
                    break;
                default:
                    RuntimeManager.PlayOneShot("event:/Gameplay/Upgrades/PickDTierCard");
                    break;
            }
        }
    }
}
