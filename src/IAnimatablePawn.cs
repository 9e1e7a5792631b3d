/// <summary>
/// The progress map pawn: placed on a node, then travelling between nodes.
/// </summary>
public interface IAnimatablePawn
{
    void Initialize(ProgressMapViewController _controller);

    void Spawn(int _nodeIdx);

    void ExecuteTravel(int _fromIdx, int _toIdx, System.Action _releaseCallback);
}
