/*
 * Serializable credits entry: key, constant text, font size, rect height, bold flag.
 */
using UnityEngine;

[System.Serializable]
public class CreditData
{
	public string localizationKey;

	public string constantText;

	public int fontSize;

	public int rectTHeight;

	public bool isBold;
}
