/*
 * Serializable stat entry: id, localization key and isGlobal flag.
 */
using System;

[Serializable]
public class StatConfig
{
	public string id;
	public string localizationKey;

	public bool isGlobal;
}
