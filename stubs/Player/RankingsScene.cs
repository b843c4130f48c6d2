// Stand-in for the Unity scene "InGame": the rankings part.
using UnityEngine;

public static partial class Scenes
{
    static void Rankings(Transform hud)
    {
    }
}
