/*
 * Shows the object and plays a short sequence. After a random delay of 0 to 0.3 s it sets the
 * animator flag, waits 0.3 s, plays the particles, waits 0.3 s more and then calls the completion
 * callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Band_Aid : MonoBehaviour
{
    public Animator animator;
    public ParticleSystem particles;

    public void Visible(bool _visible)
    {
        gameObject.SetActive(_visible);
    }

    public void InstaShow()
    {
        gameObject.SetActive(true);
    }

    public void ExecuteAnim(System.Action _completeCallback)
    {
        Visible(true);

        StartCoroutine(PlayAnim( _completeCallback ));
    }

    IEnumerator PlayAnim(System.Action _completeCallback)
    {
        // Because of the random offset, instances started in the same frame begin playing at
        // different times.
        yield return new WaitForSeconds(Random.value * 0.3f);

        animator.SetBool("playanim", true);

        yield return new WaitForSeconds(0.3f);

        particles.Play();

        yield return new WaitForSeconds(0.3f);

        // Done
        _completeCallback?.Invoke();
    }
}
