/*
 * Scene name strings grouped by prefix: SLIDES for three cinematics, SPECIAL for tutorial,
 * credits, menu, hub and survival, EDITOR for a sandbox. Some values contain spaces.
 */
using UnityEngine;

public static class SceneConstants
{
    public static string SLIDES_OPENING = "CinematicOpening";
    public static string SLIDES_ENDINGSECRET = "CinematicEndingSecret";
    public static string SLIDES_ENDING = "CinematicEnding";
    public static string SPECIAL_TUTORIAL = "Tutorial";
    public static string SPECIAL_CREDITS = "CinematicCredits";
    public static string SPECIAL_MENU = "Menu";
    public static string SPECIAL_HUB = "HUB Level";
    public static string SPECIAL_SURVIVAL = "Level_X Survival Mode";
    public static string EDITOR_LAB = "Lab Sandbox";
}
