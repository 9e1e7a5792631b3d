/*
 * Lets a PlatformEffector2D platform be dropped through by turning it upside down while the static
 * down flag is set, and turns it back upright while the jump flag is set.
 */
using UnityEngine;

public class OneWayPlatform : MonoBehaviour
{
    public static bool pressingDown = false;
    public static bool pressingJump = false;
    public float waitTime;

    private PlatformEffector2D effector;
    void Start()
    {
        effector = GetComponent<PlatformEffector2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if(pressingDown)
        {
            // The flip happens only once waitTime reaches zero, and then the countdown restarts at
            // 0.2 s. With an inspector value of 0.5, holding down flips the platform after about
            // 0.5 s.
            if(waitTime <= 0)
            {
                effector.rotationalOffset = 180f;
                waitTime = 0.2f;
            }
            else
            {
                waitTime -= Time.deltaTime;
            }
        }

        if(pressingJump)
        {
            effector.rotationalOffset = 0f;
        }
    }
}
