/*
 * Drifts toward the object tagged TimeMachine each frame, then hands itself to that machine and is
 * destroyed once within 0.2 units.
 */
using UnityEngine;

public class Soul : MonoBehaviour
{
    public float speed;
    private GameObject timeMachine;
    private TimeMachine timeMachineScript;

    void Start()
    {
        timeMachine = GameObject.FindGameObjectWithTag("TimeMachine");
        timeMachineScript = timeMachine.GetComponent<TimeMachine>();
    }

    void Update()
    {
        // Moves a fraction speed * deltaTime of the remaining distance each frame; for example,
        // speed 5 at 60 fps covers about 8% per frame.
        transform.position = Vector3.Lerp(transform.position, timeMachine.transform.position, (speed * Time.deltaTime));
        if (Vector3.Distance(transform.position, timeMachine.transform.position) < 0.2)
        {
            timeMachineScript.AbsorbSoul();
            Disappear();
        }
    }

    public void Disappear()
    {
        Destroy(gameObject);
    }
}
