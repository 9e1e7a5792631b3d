/*
 * Empty component: its Start and Update do nothing.
 */
using UnityEngine;

public class UpgradeCardBorder : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        
    }
}
