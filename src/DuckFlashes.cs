/*
 * Plays shader-driven flashes on the duck's sprites by swapping in a flash material, animating its
 * _Amount float with a curve and setting _FlashColor to m_color. CompleteWhiteEffect fades the
 * first sprite to or from white; InitFlashEffect flashes the sprite that matches a duck type and
 * ends back at zero. Both write through currentIndex, so the most recently started effect decides
 * which sprite every running coroutine updates.
 */
using UnityEngine;

public class DuckFlashes : MonoBehaviour
{
    [Header("General settings")]
    [SerializeField] [ColorUsage(true, true)] private Color m_color;
    [SerializeField] private AnimationCurve m_flashAnimationCurve;
    [SerializeField] private AnimationCurve m_whiteAnimationCurve;

    [Space(10)] [Header("References")]
    [SerializeField] private SpriteRenderer[] m_sprites;
    [SerializeField] private Material m_normal;
    [SerializeField] private Material m_flashMaterial;
    
    [Space(10)] [Header("FlashSettings")] 
    [SerializeField] private float m_flashDuration = 0.3f;

    [Space(10)] [Header("White effect Settings")]
    [SerializeField] private float m_whiteDuration = 0.3f;
    private const string colorMaterialKey = "_FlashColor";
    private const string amountMaterialKey = "_Amount";

    Material[] m_Materials;

    private int currentIndex;
    private void Awake()
    {
        m_Materials = new Material[m_sprites.Length];
        for (var i = 0; i < m_sprites.Length; i++)
        {
            m_Materials[i] = m_sprites[i].material;
        }
    }

    /// <summary>
    /// Puts m_normal back on every sprite, undoing the material swaps made by the effects.
    /// </summary>
    public void DefaultMaterial()
    {
        for (var i = 0; i < m_sprites.Length; i++)
        {
            m_sprites[i].material = m_normal;
        }
    }

    [EditorUtils.Button]
    public void Test_IN_White()
    {
        CompleteWhiteEffect(true);
    }
    
    [EditorUtils.Button]
    public void Test_OUT_White()
    {
        CompleteWhiteEffect(false);
    }
    
    /// <summary>
    /// This effect always targets sprite 0, whatever the duck type.
    /// </summary>
    public void CompleteWhiteEffect(bool _introEffect)
    {
        currentIndex = 0;
        m_sprites[0].material = m_flashMaterial;
        StartCoroutine(WhiteEffect(_introEffect));
    }

    System.Collections.IEnumerator WhiteEffect(bool _inEffect)
    {
        SetColor();
        var _elapsedTime = 0f;
        while (_elapsedTime < m_whiteDuration)
        {
            // Time is added before sampling, so the first frame already evaluates past t = 0 and
            // the last sample can exceed t = 1. Unlike FlashEffect, no final value is written, so
            // the out effect leaves the material at the last value of 1 minus the curve.
            _elapsedTime += Time.deltaTime;
            float _amount;
            if (_inEffect)
            {
                _amount = m_whiteAnimationCurve.Evaluate(_elapsedTime / m_whiteDuration);
            }
            else
            {
                _amount = (1-m_whiteAnimationCurve.Evaluate(_elapsedTime / m_whiteDuration));
            }
            
            SetAmount(_amount);
            yield return null;
        }
    }
    
    
    [EditorUtils.Button]
    public void testFlash()
    {
        InitFlashEffect(Duck.QuarkType.Disco);
    }

    public void InitFlashEffect(Duck.QuarkType _quarkType)
    {
       
        // The enum value is the sprite index (Normal 0, Disco 1, Rubber 2), so m_sprites needs at
        // least three entries in that order.
        currentIndex = (int)_quarkType;
        m_sprites[currentIndex].material = m_flashMaterial;
        
        
        StartCoroutine(FlashEffect());
    }

   
    

    System.Collections.IEnumerator FlashEffect()
    {
        SetColor();
        var _elapsedTime = 0f;
        while (_elapsedTime < m_flashDuration)
        {
            _elapsedTime += Time.deltaTime;
            var _amount = m_flashAnimationCurve.Evaluate(_elapsedTime / m_flashDuration);
            SetAmount(_amount);
            yield return null;
        }
        SetAmount(0);
    }

    private void SetColor()
    {
        m_sprites[currentIndex].material.SetColor(colorMaterialKey, m_color);
    }
    
    private void SetAmount(float _amount)
    {
        m_sprites[currentIndex].material.SetFloat(amountMaterialKey, _amount);
    }

    
}
