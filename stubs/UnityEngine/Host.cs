// Stand-in for Unity's player loop, driven by the host program (engine stub).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Host
{
    public static Action<string> SceneBuilder;
    public static bool QuitRequested;
    internal static List<GameObject> _roots = new();
    internal static bool _building;
    internal static int _frame;
    internal static string _load;
    static GameObject _holder;
    static HashSet<(SphereCollider, SphereCollider)> _touch = new();
    static Dictionary<(Type, string), MethodInfo> _m = new();

    public static List<GameObject> Roots() => _roots.Where(g => !g._ddol).Concat(_roots.Where(g => g._ddol)).ToList();
    static IEnumerable<GameObject> Tree(GameObject g) => g.activeInHierarchy ? g._t._kids.SelectMany(k => Tree(k._go)).Prepend(g) : [];
    internal static List<GameObject> Active() => Roots().SelectMany(Tree).ToList();
    static List<MonoBehaviour> Mb(GameObject g) => g._comps.OfType<MonoBehaviour>().ToList();
    static List<MonoBehaviour> All() => Active().SelectMany(Mb).ToList();

    public static void Step(float dt)
    {
        _frame++;
        Time.time += dt;
        Time.deltaTime = Time.unscaledDeltaTime = dt;
        if (_load != null) SceneManager.Load();
        foreach (var b in All()) if (b._on && !b._started && (b._started = true)) Call(b, "Start");
        foreach (var b in All()) if (b._on && b._started) Call(b, "Update");
        foreach (var b in All())
            foreach (var c in b._co.ToArray())
                if (b._go.activeInHierarchy && c._f != _frame && !c.Run()) b._co.Remove(c);
        var s = Active().SelectMany(g => g._comps).OfType<SphereCollider>().ToList();
        var now = new HashSet<(SphereCollider, SphereCollider)>();
        for (int i = 0; i < s.Count; i++)
            for (int j = i + 1; j < s.Count; j++)
            {
                var (a, b) = (s[i], s[j]);
                if (!(Body(a) || Body(b)) || Vector3.Distance(a.transform.position, b.transform.position) > a.radius + b.radius || !now.Add((a, b)) || _touch.Contains((a, b))) continue;
                foreach (var x in Mb(a._go)) Call(x, "OnTriggerEnter", b);
                foreach (var x in Mb(b._go)) Call(x, "OnTriggerEnter", a);
            }
        _touch = now;
        GUI.Labels.Clear();
        foreach (var b in All()) if (b._on) Call(b, "OnGUI");
        if (_load != null) SceneManager.Load();
    }

    static bool Body(Component c)
    {
        for (var t = c.transform; t != null; t = t._p) if (t.GetComponent<Rigidbody>() != null) return true;
        return false;
    }

    public static void Quit()
    {
        QuitRequested = true;
        foreach (var (n, a) in new[] { ("OnApplicationFocus", false), ("OnApplicationPause", true), ("OnApplicationQuit", true) })
            foreach (var b in All()) if (b._on) Call(b, n, a);
        foreach (var g in Roots()) Object.Destroy(g);
    }

    public static void Tap(GameObject g)
    {
        if (g.activeInHierarchy) foreach (var b in Mb(g)) Call(b, "OnMouseDown");
    }

    public static void Prefab(GameObject g)
    {
        g._t.SetParent((_holder ??= new GameObject("Prefabs", false) { _self = false })._t);
        g._self = true;
    }

    internal static void Moved(GameObject g, bool was)
    {
        if (was == g.activeInHierarchy) return;
        if (was) Sleep(g);
        else Wake(g);
    }

    internal static void Wake(GameObject g)
    {
        if (_building || !g.activeInHierarchy) return;
        foreach (var b in Mb(g)) Live(b);
        foreach (var k in g._t._kids.ToList()) Wake(k._go);
    }

    static void Sleep(GameObject g)
    {
        foreach (var b in Mb(g))
        {
            Off(b);
            b._co.Clear();
        }
        foreach (var k in g._t._kids.ToList()) Sleep(k._go);
    }

    internal static void Live(MonoBehaviour b)
    {
        if (_building || b._dead || !b._go.activeInHierarchy) return;
        if (!b._awake && (b._awake = true)) Call(b, "Awake");
        if (b._en && !b._on && !b._dead && b._go.activeInHierarchy && (b._on = true)) Call(b, "OnEnable");
    }

    internal static void Off(MonoBehaviour b)
    {
        if (b._on && !(b._on = false)) Call(b, "OnDisable");
    }

    internal static void Call(MonoBehaviour b, string n, object a = null)
    {
        var t = b.GetType();
        if (!_m.TryGetValue((t, n), out var m))
        {
            for (var u = t; m == null && u != typeof(MonoBehaviour); u = u.BaseType)
                m = u.GetMethods((BindingFlags)54).FirstOrDefault(x => x.Name == n);
            _m[(t, n)] = m;
        }
        if (m != null) Safe(() => m.Invoke(b, m.GetParameters().Length > 0 ? [a] : null));
    }

    internal static void Safe(Action a)
    {
        try
        {
            a();
        }
        catch (Exception e)
        {
            Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
        }
    }
}
