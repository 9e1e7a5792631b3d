using FMOD.Studio;
using UnityEngine;

public class NewBehaviourScript1 : MonoBehaviour
{
    /// <summary>
    /// Serialized default of 50; a value set in the Inspector overrides it.
    /// </summary>
    public float maxNumberOfBullets = 50;
    private EventInstance bulletBackground;

    // Update is called once per frame
    void Update()
    {

    }
}
