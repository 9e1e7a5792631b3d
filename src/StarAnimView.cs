/*
 * Randomises a star's material, colour, scale and rotation at start unless fixed values are set,
 * and starts its animation after a random delay.
 */
using UnityEngine;

public class StarAnimView : MonoBehaviour
{
    /// <summary>
    /// A value of -1 in these fields means pick at random. The index fields treat any negative
    /// value as random, while scale and rotation treat only exactly -1 that way.
    /// </summary>
    public int fixedColorIdx = -1;
    public int fixedMaterialIdx = -1;
    public float fixedScale = -1;
    public float fixedRotation = -1;

    public Animator animComp;
    public SpriteRenderer spriteRenderer;
    public Transform root;
    public Color[] colors;
    public Material[] materials;

    public float initialDelayMinValue;
    public float initialDelayMaxValue = 0.5f;

    public float scaleMinValue = 0.1f;
    public float scaleMaxValue = 1f;

    public float rotationMinValue;
    public float rotationMaxValue = 90f;

    private void Start()
    {
        float initialDelay = Random.Range(initialDelayMinValue, initialDelayMaxValue);
        // Invoke calls PlayAnim by name after the delay, so the stars start out of step.
        Invoke("PlayAnim", initialDelay);

        if (fixedMaterialIdx >= 0)
        {
            spriteRenderer.material = materials[fixedMaterialIdx];
        }
        else
        {
            // The integer overload excludes the upper bound, so for a non-empty array the index
            // falls within it.
            spriteRenderer.material = materials[Random.Range(0, materials.Length)];
        }

        if(fixedColorIdx >= 0)
        {
            spriteRenderer.color = colors[fixedColorIdx];
        }
        else
        {
            spriteRenderer.color = colors[Random.Range(0, colors.Length)];
        }

        float scaleValue = fixedScale;
        if (fixedScale == -1)
        {
            scaleValue = Random.Range(scaleMinValue, scaleMaxValue);
        }
        root.localScale = new Vector3(scaleValue, scaleValue, scaleValue);

        float rotationValue = fixedRotation;
        if(fixedRotation == -1)
        {
            rotationValue = Random.Range(rotationMinValue, rotationMaxValue);
        }

        root.localEulerAngles = new Vector3(0f,0f,rotationValue);
    }

    private void PlayAnim()
    {
        animComp.Play(0);
    }
}
