// Stand-in for CodeMonkey.Utils.UtilsClass (the mouse helper, through Camera.main and legacy Input).
using UnityEngine;

namespace CodeMonkey.Utils
{
    public static class UtilsClass
    {
        /// <summary>The mouse position (screen pixels, through the main camera's view) on the z = 0 plane.</summary>
        public static Vector3 GetMouseWorldPosition()
        {
            Vector3 mouse = Input.mousePosition;
            Vector3 viewport = new Vector3(mouse.x / Mathf.Max(1, Screen.width), mouse.y / Mathf.Max(1, Screen.height), 0f);
            Vector3 world = Camera.main.ViewportToWorldPoint(viewport);
            world.z = 0f;
            return world;
        }
    }
}
