/*
 * Holds three private integer counters, and its Start and Update bodies are empty.
 */
using UnityEngine;

public class endlessmodeHighScore : MonoBehaviour
{
    private int bulletsInGame, highscore, time;

    void Start()
    {
      
    }

    void Update()
    {
        
    }
}
