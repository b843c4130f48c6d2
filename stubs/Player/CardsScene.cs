// Stand-in for the Unity scene "InGame": the cards part.
using UnityEngine;

public static partial class Scenes
{
    static void Cards(Transform map, Transform hud, GameObject local)
    {
    }
}
