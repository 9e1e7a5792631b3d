using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Detects whether the player is in proximity and to what intensity.
/// Can be used for volume control (e.g. for sounds, events, animations)
/// </summary>
public class PlayerProximityDetector : MonoBehaviour, IIntensityReporter
{
    public UnityEvent OnProximityEnter;
    public UnityEvent OnProximityExit;

    [Header("Detection distance")]
    public float distance;

    Player target;
    Transform targetT;
    Transform origin;

    public bool InProximity { get => inProximity; }
    public float Intensity { get => intensity; }
    public float ReverseIntensity { get => reverseIntensity; }

    bool inProximity = false;
    float intensity = 0;
    float reverseIntensity = 0;

    // Start is called before the first frame update
    void Start() {
        target = FindObjectOfType<Player>(true);
        targetT = target.transform;
        origin = transform;
        // A zero or negative distance would break the ratios in Update, so the detector turns
        // itself off.
        if (distance <= 0) {
            enabled = false;
        }
    }

    // Update is called once per frame
    void Update() {
        var _dist = Vector3.Distance(origin.position, targetT.position);
        // Both ratios are clamped to 0..1. With distance 10 and the player 4 away,
        // reverseIntensity is 0.4 and intensity is 0.6. At 10 or farther, intensity is 0.
        reverseIntensity = Mathf.Clamp01(_dist / distance);
        intensity = 1 - Mathf.Clamp01(_dist / distance);

        // Enter and exit fire only on transitions. Being exactly at distance counts as inside.
        if (!inProximity) {
            if (_dist <= distance) {
                inProximity = true;
                OnProximityEnter?.Invoke();
            }
        }
        else if (_dist > distance) {
            inProximity = false;
            OnProximityExit?.Invoke();
        }
    }
}
