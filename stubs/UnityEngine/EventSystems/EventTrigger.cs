// Stand-in for UnityEngine.EventSystems' EventTrigger (the game only imports its static scope; nothing of it is used).
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour { }
}
