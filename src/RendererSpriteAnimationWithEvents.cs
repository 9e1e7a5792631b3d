/*
 * Plays a sprite animation in which each SpriteAnimFrame brings its own sprite, duration and
 * event. PlayAnimation and OnDisable both bump a byte key. The running coroutine compares its own
 * key after every frame wait, and once a newer run or a disable has changed it, the coroutine
 * stops without calling its completion callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class RendererSpriteAnimationWithEvents : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public SpriteAnimFrame[] frames;    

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

    private IEnumerator DoPlay(byte _key, System.Action _completionCallback)
    {
        do
        {
            for (int _i = 0; _i < frames.Length; _i++)
            {
                spriteRenderer.sprite = frames[_i].sprite;
                // The frame's event fires as the sprite is shown, before the wait, so a run that
                // is cut short has still fired the event of the frame it stopped on.
                frames[_i].onFrameEvent?.Invoke();

                if (ignorePause)
                {
                    yield return new WaitForSecondsRealtime(frames[_i].frameDuration);
                }
                else
                { 
                    yield return new WaitForSeconds(frames[_i].frameDuration);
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

[System.Serializable]
public class SpriteAnimFrame
{
    public Sprite sprite;
    public UnityEvent onFrameEvent;
    public float frameDuration = 0.1f;
}
