// Stand-in for Unity's Object: null rules, Instantiate, Destroy, Find (engine stub).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine;

public class Object
{
    internal string _name;
    internal bool _dead;

    internal virtual Object N => this;
    public string name { get => N._name; set => N._name = value; }

    public static bool operator ==(Object a, Object b) => a is null || a._dead ? b is null || b._dead : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !(o is null) && !o._dead;
    public override bool Equals(object o) => ReferenceEquals(this, o);
    public override int GetHashCode() => base.GetHashCode();

    public static T Instantiate<T>(T original, Transform parent = null) where T : Object => Clone(original, parent, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object => Clone(original, parent, position);

    static T Clone<T>(T o, Transform p, Vector3? pos) where T : Object
    {
        var g = o as GameObject ?? (o as Component)?.gameObject;
        if (g is null) return (T)o.MemberwiseClone();
        var m = new Dictionary<object, object>();
        var n = Copy(g, m);
        n._name += "(Clone)";
        foreach (var kv in m)
        {
            if (!(kv.Key is Component c) || c is Transform) continue;
            for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields((BindingFlags)54))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(kv.Value, Map(f.GetValue(c), m));
        }
        n._t.Link(p);
        if (pos != null) n._t.position = pos.Value;
        Host.Wake(n);
        return (T)m[o];
    }

    static GameObject Copy(GameObject g, Dictionary<object, object> m)
    {
        var n = new GameObject(g._name, false) { _self = g._self };
        m[g] = n;
        m[g._t] = n._t;
        n._t.localPosition = g._t.localPosition;
        foreach (var c in g._comps)
        {
            if (c is Transform) continue;
            var k = (Component)Activator.CreateInstance(c.GetType(), true);
            k._go = n;
            n._comps.Add(k);
            m[c] = k;
        }
        foreach (var t in g._t._kids)
        {
            var k = Copy(t._go, m)._t;
            k._p = n._t;
            n._t._kids.Add(k);
        }
        return n;
    }

    internal static object Map(object v, Dictionary<object, object> m)
    {
        if (v is Object o) return m.TryGetValue(o, out var r) ? r : v;
        if (v is UnityEventBase e) return e.Clone(m);
        if (v is Array a)
        {
            var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), m), i);
            return n;
        }
        if (v is IList l)
        {
            var n = (IList)Activator.CreateInstance(v.GetType());
            foreach (var x in l) n.Add(Map(x, m));
            return n;
        }
        return v;
    }

    public static void Destroy(Object o)
    {
        if (!o) return;
        if (o is GameObject g)
        {
            Kill(g);
            g._t.Link(null);
            Host._roots.Remove(g);
        }
        else if (o is Component c)
        {
            KillC(c);
            c._go._comps.Remove(c);
        }
        o._dead = true;
    }

    static void Kill(GameObject g)
    {
        foreach (var c in g._comps.ToArray()) KillC(c);
        foreach (var k in g._t._kids.ToArray()) Kill(k._go);
        g._dead = true;
    }

    static void KillC(Component c)
    {
        if (c is MonoBehaviour b)
        {
            Host.Off(b);
            b._co.Clear();
            if (b._awake) Host.Call(b, "OnDestroy");
        }
        c._dead = true;
    }

    public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o)._ddol = true;

    public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() => Host.Active().SelectMany(g => g._comps).OfType<T>().ToArray();
}
