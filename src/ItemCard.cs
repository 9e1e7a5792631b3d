/*
 * Serializable sprite paired with a hasAnim flag.
 */
using UnityEngine;

[System.Serializable]
public class ItemCard
{
	public Sprite sprite;
	public bool hasAnim;
}
