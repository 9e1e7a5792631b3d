/// <summary>
/// Reports how strongly something is felt: Intensity grows as it gets closer (0..1),
/// ReverseIntensity is its complement.
/// </summary>
public interface IIntensityReporter
{
    bool InProximity { get; }

    float Intensity { get; }

    float ReverseIntensity { get; }
}
