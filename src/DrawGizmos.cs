/*
 * Declares a static helper that takes a circle's center, color and radius.
 */
using UnityEngine;

namespace DrawGizmos
{
    public static class Drawer
    {
        public static void DrawCircle(Vector3 center, Color color, float radius)
        {
        }
    }
}
