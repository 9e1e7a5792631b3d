/*
 * Each LateUpdate adds rotationOffset degrees to the z angle and zeroes x and y, so the offset
 * builds up every frame.
 */
using UnityEngine;

public class InitialRotationOffset : MonoBehaviour
{

    public float rotationOffset;

    private void LateUpdate()
    {
        transform.rotation = Quaternion.Euler(
            0,
            0,
            transform.rotation.eulerAngles.z + rotationOffset
        );
    }
}
