/*
 * Tints the level background once at start, based on the journey phase, with a boss level taking
 * priority over any phase. SetColor pushes one colour to up to three sprite layers and three world
 * background controllers, skipping any that are unassigned. It is public, so other code can retint
 * the layers later.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
    public SpriteRenderer backRenderer;
    public SpriteRenderer middleRenderer;
    public SpriteRenderer frontRenderer;
    public WorldBackgroundController backWorldBackgroundCtrl;
    public WorldBackgroundController middleWorldBackgroundCtrl;
    public WorldBackgroundController frontWorldBackgroundCtrl;

    public Color defaultColor;
    public Color phase1Color;
    public Color phase2Color;
    public Color phase3Color;
    public Color bossColor;

    /// <summary>
    /// Found in Start; a TimeMachine must exist in the scene, because its bossLevel flag is read
    /// straight after.
    /// </summary>
    private TimeMachine timeMachineScript;

    void Start()
    {
        timeMachineScript = FindObjectOfType<TimeMachine>();

        int phase = JourneyProgressionService.Instance.Phase;

        if (timeMachineScript.bossLevel)
        {
            SetColor(bossColor);
        }
        else
        {
            // Phases 0 and 1 share phase1Color, and any phase outside 0 to 3 falls back to
            // defaultColor.
            switch (phase)
            {
                case 0:
                case 1:
                    SetColor(phase1Color);
                    break;
                case 2:
                    SetColor(phase2Color);
                    break;
                case 3:
                    SetColor(phase3Color);
                    break;
                default:
                    SetColor(defaultColor);
                    break;
            }
        }
    }

    /// <summary>
    /// Each target is null-checked on its own, so a scene can wire any subset of the six layers.
    /// </summary>
    public void SetColor(Color color)
    {
        if (backRenderer != null)
        {
            backRenderer.color = color;
        }
        if (middleRenderer != null)
        {
            middleRenderer.color = color;
        }

        if (frontRenderer != null)
        {
            frontRenderer.color = color;
        }

        if (backWorldBackgroundCtrl != null)
        {
            backWorldBackgroundCtrl.SetColor(color);
        }

        if (middleWorldBackgroundCtrl != null)
        {
            middleWorldBackgroundCtrl.SetColor(color);
        }

        if (frontWorldBackgroundCtrl != null)
        {
            frontWorldBackgroundCtrl.SetColor(color);
        }
    }

}
