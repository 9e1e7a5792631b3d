/*
 * Each shake method fires one named trigger on camAnim, and the camera Animator's own states play
 * the shake.
 */
using UnityEngine;

public class cameraShake : MonoBehaviour
{
    public Animator camAnim;

    public void shootShake()
    {
        camAnim.SetTrigger("shootShake");
    }

    public void explosionShake()
    {
        camAnim.SetTrigger("explosionShake");
    }

    public void megaExplosionShake()
    {
        camAnim.SetTrigger("megaExplosionShake");
    }
}
