// Stand-in for UnityEngine.Rendering's Volume and VolumeProfile (inert: the volume keeps the profile it is given).
namespace UnityEngine.Rendering
{
    public class VolumeProfile : ScriptableObject
    {
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile { get; set; }
    }
}
