// Stand-in for the Unity scene "InGame": the messages part.
using UnityEngine;

public static partial class Scenes
{
    static void Messages(Transform hud)
    {
    }
}
