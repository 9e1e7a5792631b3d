/*
 * Drives a list of ManualSpriteController objects: Start hands each one this controller, Update
 * passes the frame delta to all of them, and SetColor applies one color to all of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldBackgroundController : MonoBehaviour
{
    public List<ManualSpriteController> animControllers;
    public int visibleTiles;
    // Start is called before the first frame update
    void Start()
    {
        foreach (var controller in animControllers)
        {
            controller.Initialize(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Scaled time, so these animations freeze when timeScale is 0.
        float deltaTime = Time.deltaTime;

        foreach (var controller in animControllers)
        {
            controller.OnUpdate(deltaTime);
        }
    }

    public void SetColor(Color _color)
    {
        foreach (var controller in animControllers)
        {
            controller.SetColor(_color);
        }
    }
}
