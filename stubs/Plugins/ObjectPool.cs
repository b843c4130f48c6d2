// Stand-in for the ObjectPool plug-in (Spawn / Recycle of prefab instances).
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    static readonly Dictionary<GameObject, List<GameObject>> _free = new Dictionary<GameObject, List<GameObject>>();
    static readonly Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject Spawn(GameObject prefab, Transform parent)
    {
        if (_free.TryGetValue(prefab, out var l))
        {
            while (l.Count > 0)
            {
                var o = l[0];
                l.RemoveAt(0);
                if (o == null)
                    continue;
                o.transform.SetParent(parent);
                o.SetActive(true);
                return o;
            }
        }
        var n = Object.Instantiate(prefab, parent);
        _prefabOf[n] = prefab;
        return n;
    }

    public static void Recycle(this GameObject obj)
    {
        if (!_prefabOf.TryGetValue(obj, out var prefab))
        {
            Object.Destroy(obj);
            return;
        }
        obj.SetActive(false);
        if (!_free.TryGetValue(prefab, out var l))
            _free[prefab] = l = new List<GameObject>();
        l.Add(obj);
    }

    public static void Recycle<T>(this T component) where T : Component => component.gameObject.Recycle();
}
