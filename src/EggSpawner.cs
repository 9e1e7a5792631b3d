/*
 * Spawns one egg prefab at this position every spawnRate seconds, chosen by a weighted roll, until
 * EnemyPortal.levelCompleted becomes true; Start resets that static flag first.
 */
using UnityEngine;

public class EggSpawner : MonoBehaviour
{
    [Header("Variables to adjust")]
    public float spawnRate;

    [Header("Eggs")]
    public GameObject[] eggs;
    public bool cancelled;

    void Start()
    {
        EnemyPortal.levelCompleted = false;
        InvokeRepeating("SpawnRandomEgg", spawnRate, spawnRate);
    }
    
    void Update()
    {
        if (EnemyPortal.levelCompleted && !cancelled)
        {
            // The cancelled flag makes CancelInvoke run only once.
            CancelInvoke("SpawnRandomEgg");
            cancelled = true;
        }
    }
    
    public void SpawnRandomEgg()
    {
        // Random.Range with ints excludes its upper bound, so the roll is 0 to 1000, giving 1001
        // outcomes. The odds are special 6, golden 9, duck 186, bat 185, chicken 100 and bee 515.
        // The eggs array needs at least six entries.
        int randomNr = Random.Range(0, 1001);
        if (randomNr >= 995) // Special
        {
            Instantiate(eggs[2], transform.position, Quaternion.identity);
        }
        else if (randomNr >= 986) // Golden
        {
            Instantiate(eggs[5], transform.position, Quaternion.identity);
        }
        else if (randomNr >= 800) // Duck
        {
            Instantiate(eggs[3], transform.position, Quaternion.identity);
        }
        else if (randomNr >= 615) // Bat
        {
            Instantiate(eggs[4], transform.position, Quaternion.identity);
        }
        else if (randomNr >= 515) // Chicken
        {
            Instantiate(eggs[1], transform.position, Quaternion.identity);
        }
        else // Bee
        {
            Instantiate(eggs[0], transform.position, Quaternion.identity);
        }
    }
}
