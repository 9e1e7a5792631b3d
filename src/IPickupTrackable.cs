/// <summary>
/// A pickup the PickupTrackerService follows by tier: it may register itself when it appears and
/// report when it is collected.
/// </summary>
public interface IPickupTrackable
{
    PickupTier PickupTier { get; set; }

    bool SelfSubscribe { get; set; }

    bool ReportCollection { get; set; }

    void PickupTrackServiceRegistration();

    void PickupTrackServiceCollection();
}
