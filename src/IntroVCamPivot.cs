/*
 * Intro camera framing point; a fixed one supplies its own position and orthographic size.
 */
using UnityEngine;

public class IntroVCamPivot : MonoBehaviour
{
    public bool m_FixedPivot = false;
    public float m_FixedOrtSize = 1.0f;
}
