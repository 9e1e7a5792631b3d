/*
 * Serializable node data: text keys, FMOD event, sprite, format flag.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class NodeData
{
	public string[] textKeys;

	public EventReference sfxEvent;

	public Sprite sprite;

	public bool useSpecialFormat;
}
