/*
 * Instantiates a prefab with no rotation under a parent, at the world position converted from a
 * latitude and longitude.
 */
using GoShared;
using UnityEngine;

public static class MapObjSpawner
{
    public static GameObject Spawn(GameObject prefab, double lat, double lng, Transform parent)
    {
        return Object.Instantiate(prefab, new Coordinates(lat, lng).convertCoordinateToVector(), Quaternion.identity, parent);
    }
}
