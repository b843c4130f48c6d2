// Stand-in for Unity's GameObject, Component, Transform, MonoBehaviour (engine stub).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal Transform _t;
    internal List<Component> _comps = new();
    internal bool _self = true, _ddol;

    public GameObject(string name = "New Game Object") : this(name, true) { }

    internal GameObject(string name, bool root)
    {
        _name = name;
        _comps.Add(_t = new Transform { _go = this });
        if (root) Host._roots.Add(this);
    }

    public GameObject gameObject => this;
    public Transform transform => _t;
    public bool activeSelf => _self;
    public bool activeInHierarchy => _self && !_dead && (_t._p is null || _t._p._go.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (_self == value) return;
        bool was = activeInHierarchy;
        _self = value;
        Host.Moved(this, was);
    }

    public T GetComponent<T>() => _comps.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>()
    {
        var c = GetComponent<T>();
        foreach (var k in _t._kids)
            if (c == null && k._go.activeSelf) c = k._go.GetComponentInChildren<T>();
        return c;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
        includeInactive || activeInHierarchy ? [.. _comps.OfType<T>(), .. _t._kids.SelectMany(k => k._go.GetComponentsInChildren<T>(includeInactive))] : [];

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (!_comps.Any(r.type.IsInstanceOfType)) AddComponent(r.type);
        var c = (Component)Activator.CreateInstance(type, true);
        c._go = this;
        _comps.Add(c);
        if (c is MonoBehaviour b) Host.Live(b);
        return c;
    }
}

public class Component : Object
{
    internal GameObject _go;
    internal override Object N => _go;
    public GameObject gameObject => _go;
    public Transform transform => _go._t;
    public T GetComponent<T>() => _go.GetComponent<T>();
    public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();
}

public class Transform : Component
{
    internal Transform _p;
    internal List<Transform> _kids = new();
    public Vector3 localPosition;

    public Vector3 position
    {
        get => _p is null ? localPosition : _p.position + localPosition;
        set => localPosition = _p is null ? value : value - _p.position;
    }

    public Transform parent { get => _p; set => SetParent(value); }
    public int childCount => _kids.Count;
    public Transform GetChild(int index) => _kids[index];

    public void SetParent(Transform p)
    {
        var w = position;
        bool was = _go.activeInHierarchy;
        Link(p);
        position = w;
        Host.Moved(_go, was);
    }

    public void SetAsFirstSibling()
    {
        _p?._kids.Remove(this);
        _p?._kids.Insert(0, this);
    }

    public Transform Find(string n)
    {
        var t = this;
        foreach (var s in n.Split('/')) t = t?._kids.FirstOrDefault(k => k.name == s);
        return t;
    }

    internal void Link(Transform p)
    {
        if (_p is null) Host._roots.Remove(_go);
        else _p._kids.Remove(this);
        if ((_p = p) is null) Host._roots.Add(_go);
        else p._kids.Add(this);
    }
}

public class Behaviour : Component
{
    [SerializeField] internal bool _en = true;
    public bool isActiveAndEnabled => _en && _go.activeInHierarchy;

    public bool enabled
    {
        get => _en;
        set
        {
            if (_en == value) return;
            _en = value;
            if (this is MonoBehaviour b)
            {
                if (value) Host.Live(b);
                else Host.Off(b);
            }
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool _awake, _on, _started;
    internal List<Coroutine> _co = new();

    public static void print(object message) => Debug.Log(message);

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var c = new Coroutine();
        c._s.Push(routine);
        if (c.Run()) _co.Add(c);
        return c;
    }

    public void StopAllCoroutines() => _co.Clear();

    public void Invoke(string methodName, float time) => StartCoroutine(Later(methodName, time));

    IEnumerator Later(string n, float t)
    {
        yield return new WaitForSeconds(t);
        GetType().GetMethod(n, (System.Reflection.BindingFlags)52).Invoke(this, null);
    }
}

public class YieldInstruction;

public sealed class WaitForSeconds(float seconds) : YieldInstruction
{
    internal float _d = seconds, _t;
}

public sealed class Coroutine : YieldInstruction
{
    internal Stack<IEnumerator> _s = new();
    internal object _w;
    internal bool _done;
    internal int _f;

    internal bool Run()
    {
        _f = Host._frame;
        try
        {
            if (_w is WaitForSeconds w && Time.time < w._t || _w is Coroutine o && !o._done) return true;
            while (_s.Count > 0)
            {
                if (!_s.Peek().MoveNext())
                {
                    _s.Pop();
                    continue;
                }
                _w = _s.Peek().Current;
                if (_w is IEnumerator n) _s.Push(n);
                else if (!(_w is Coroutine c && c._done))
                {
                    if (_w is WaitForSeconds ws) ws._t = Time.time + ws._d;
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return !(_done = true);
    }
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}
