/*
 * A serializable palette and change interval in seconds, read by RainbowListColorChanger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TintColors
{
    [SerializeField]
    public List<Color> colors;
    public float rate = .05f;
}
