/*
 * Cycles a SpriteRenderer through the sprite array with a fixed delay per frame, optionally
 * looping, and then calls a completion callback. Each PlayAnimation call and each OnDisable bumps
 * the shared byte key. A coroutine that finds its own key no longer current stops after its
 * current wait and skips its callback, so only the newest run finishes.
 */
using System.Collections;
using UnityEngine;

public class RendererSpriteAnimation : MonoBehaviour
{
    [SerializeField]
    public float frameDuration = 0.2f;

    public SpriteRenderer renderer;
    public Sprite[] sprites;

    public bool isLoop;

    public bool playOnEnable;

    public bool ignorePause;

    private byte animKey = 0;

    private void OnEnable()
    {
        if (playOnEnable)
        {
            PlayAnimation(null);
        }
    }

    private void OnDisable()
    {
        animKey++;
    }

    public void PlayAnimation(System.Action _completionCallback = null)
    {
        byte key = ++animKey;

        StartCoroutine(DoPlay(key, _completionCallback));
    }

    /// <summary>
    /// Example: 4 sprites at 0.2 s play for 0.8 s, then the callback runs, unless isLoop keeps
    /// cycling.
    /// </summary>
    private IEnumerator DoPlay(byte _key, System.Action _completionCallback)
    {
        do
        {
            for (int _i = 0; _i < sprites.Length; _i++)
            {
                renderer.sprite = sprites[_i];

                if (ignorePause)
                {
                    yield return new WaitForSecondsRealtime(frameDuration);
                }
                else
                {
                    yield return new WaitForSeconds(frameDuration);
                }

                if (_key != animKey)
                {
                    break;
                }
            }
        } while (isLoop && _key == animKey); //continue loop if it is true but key has to match

        if (_key == animKey)
        {
            _completionCallback?.Invoke();
        }
    }
}
