/*
 * Runs a world-bending shader animation at the start of a level, once the crossfade animation has
 * finished. Outside the hub and intro scenes, Start sets a 7-second timer. In those two scenes the
 * world renderer is hidden and the timer stays 0, so Update changes nothing but crossfadeTimer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class WorldBending : MonoBehaviour
{
    [SerializeField]
    private Material bendingMat;
    [SerializeField]
    private Animator crossfadeAnim;
    [SerializeField]
    private SpriteRenderer worldRenderer;

    private AnimatorStateInfo cfAnimInfo;
    private Transform spawnPoint;
    private Material worldBendingMat_Level, worldBendingMat_BG;

    private float startsAt, timer, crossfadeTimer;

    private float nTime, randHeight;

    void Start()
    {
        if (SceneManager.GetActiveScene().name != "HUB Level" && SceneManager.GetActiveScene().name != "Intro")
        {
            // Needs an object named "Duck", whose position is passed to the shader as
            // PlayerPosition.
            spawnPoint = GameObject.Find("Duck").transform;
            randHeight = Random.Range(-30f, 30f);
            startsAt = 30f;
            timer = 7f;
            crossfadeTimer = 0.25f;
        }
        else
            worldRenderer.enabled = false;



    }

    // Update is called once per frame
    void Update()
    {
        if (timer > 0)
        {
            cfAnimInfo = crossfadeAnim.GetCurrentAnimatorStateInfo(0);
            nTime = cfAnimInfo.normalizedTime;
            if (nTime > 1)
            {
                // Steps are scaled by time, as per frame at 60 frames a second.
                startsAt -= 0.175f * 60f * Time.deltaTime;

                bendingMat.SetVector("PlayerPosition", spawnPoint.position);

                // Starts_at falls by 10.5 a second, so over the 7-second timer it goes from 30 to
                // about -43.5.
                bendingMat.SetFloat("Starts_at", startsAt);

                randHeight -= 0.1f * 60f * Time.deltaTime;
                bendingMat.SetFloat("Height", randHeight);

                timer -= Time.deltaTime;
            }

        }

        crossfadeTimer -= Time.deltaTime;
    }
}
