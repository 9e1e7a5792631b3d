/*
 * String ids for three world items, "world1" through "world3".
 */
using UnityEngine;

public static class PlayerConstants
{
    // World items
    public static string ID_WORLDITEM_RIFTSLASHER = "world1";
    public static string ID_WORLDITEM_MINIDISCOBALL = "world2";
    public static string ID_WORLDITEM_POCKETDUCKINATOR = "world3";
}
