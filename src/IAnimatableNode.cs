/// <summary>
/// A progress map node: animated transitions call back when the map may go on, the Insta ones
/// set the state at once.
/// </summary>
public interface IAnimatableNode
{
    void ExecuteRepair(System.Action _releaseCallback);

    void ExecuteUnlock(EMode _mode, System.Action _releaseCallback);

    void ExecuteFocus(System.Action _releaseCallback);

    void InstaLock();

    void InstaRepair();

    void InstaUnlock();
}
