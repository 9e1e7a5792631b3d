/*
 * Keeps a per-tier list of registered pickups and whether each has been collected. Pickups
 * register a tier and later report collection, and listeners are notified through
 * OnTrackStateChanged. Awake clears the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PickupTrackerService : SingletonAsComponent<PickupTrackerService>
{
    public static PickupTrackerService Instance {
        get { return _Instance; }
    }

    [SerializeField]
    private List<PickupState> registeredItems = new List<PickupState>();
    public Action OnTrackStateChanged;

    private void Awake()
    {
        ResetService();
    }

    public void ResetService()
    {
        registeredItems.Clear();
    }

    public void CollectPickup(IPickupTrackable _item)
    {
        if (_item.PickupTier == PickupTier.None)
            return;

        // Marks the first uncollected entry of the matching tier, not an entry tied to this item.
        // If three tier entries exist, each report marks one more, and a fourth report changes
        // nothing and raises no event.
        PickupState _itemState = registeredItems.Find(x => !x.collected && x.tier == _item.PickupTier);
        if (_itemState != null)
        {
            _itemState.collected = true;
            OnTrackStateChanged?.Invoke();
        }
    }

    public void RegisterPickup(PickupTier _tier)
    {
        // Pickups with tier None are never tracked.
        if (_tier == PickupTier.None)
            return;

        PickupState state = new PickupState() { collected = false, tier = _tier };
        registeredItems.Add(state);
    }

    public void RegisterPickup(IPickupTrackable _item)
    {
        RegisterPickup(_item.PickupTier);
    }

    public List<PickupState> GetStatus()
    {
        // Returns the live list itself, so callers see later changes.
        return registeredItems;
    }

}

[Serializable]
public class PickupState
{
    public bool collected;
    public PickupTier tier;
}
