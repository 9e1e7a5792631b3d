/*
 * An editor-created asset that groups item cards under one world and pickup tier.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "worlditem", menuName = "CardWorldItem")]
public class CardWorldItem : ScriptableObject
{
    public Worlds world;

    public PickupTier pickupTier;

    public ItemCard[] itemCards;
}
