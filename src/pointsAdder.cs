using TMPro;
using UnityEngine;

public class pointsAdder : MonoBehaviour
{
    public PointsScript pointsScripterino;

    // Start is called before the first frame update
    void Start()
    {
        pointsScripterino = GameObject.FindGameObjectWithTag("pointsScriptObject").GetComponent<PointsScript>();
        // Grants 50 points once, when this object starts; it needs an object tagged
        // pointsScriptObject that has a PointsScript.
        pointsScripterino.scoreValue += 50;
    }
}
