/*
 * Serializable pair linking an integer index to a UI RectTransform.
 */
using UnityEngine;

[System.Serializable]
public class ElementProperties
{
    public int index;
    public RectTransform rectTransform;
}
