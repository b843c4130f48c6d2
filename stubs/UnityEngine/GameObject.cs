// Stand-in for Unity's GameObject, Component, Transform, MonoBehaviour (engine stub).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal Transform _transform;
    internal List<Component> _components = new();
    internal bool _activeSelf = true, _dontDestroyOnLoad;

    public GameObject(string name = "New Game Object") : this(name, true) { }

    internal GameObject(string name, bool addToRoots)
    {
        _name = name;
        _transform = new Transform { _gameObject = this };
        _components.Add(_transform);
        if (addToRoots) Host._roots.Add(this);
    }

    public GameObject gameObject => this;
    public Transform transform => _transform;
    public bool activeSelf => _activeSelf;

    public bool activeInHierarchy =>
        _activeSelf && !_destroyed && (_transform._parent is null || _transform._parent._gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (_activeSelf == value) return;
        bool wasActive = activeInHierarchy;
        _activeSelf = value;
        Host.ActiveChanged(this, wasActive);
    }

    public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>()
    {
        var found = GetComponent<T>();
        // Unlike Unity, which returns a component only from an active GameObject, this stub
        // returns this object's own component even when the object is inactive; only inactive
        // children are skipped.
        foreach (var child in _transform._children)
            if (found == null && child._gameObject.activeSelf) found = child._gameObject.GetComponentInChildren<T>();
        return found;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
        includeInactive || activeInHierarchy
            ? [.. _components.OfType<T>(),
               .. _transform._children.SelectMany(child => child._gameObject.GetComponentsInChildren<T>(includeInactive))]
            : [];

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (!_components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
        var component = (Component)Activator.CreateInstance(type, true);
        component._gameObject = this;
        _components.Add(component);
        if (component is MonoBehaviour script) Host.EnableScript(script);
        return component;
    }
}

public class Component : Object
{
    internal GameObject _gameObject;
    internal override Object NameOwner => _gameObject;
    public GameObject gameObject => _gameObject;
    public Transform transform => _gameObject._transform;
    public T GetComponent<T>() => _gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
}

public class Transform : Component
{
    internal Transform _parent;
    internal List<Transform> _children = new();
    public Vector3 localPosition;

    public Vector3 position
    {
        // Position is just the parent's position plus the local offset; Unity's Transform also
        // applies the parents' rotation and scale.
        get => _parent is null ? localPosition : _parent.position + localPosition;
        set => localPosition = _parent is null ? value : value - _parent.position;
    }

    public Transform parent { get => _parent; set => SetParent(value); }
    public int childCount => _children.Count;
    public Transform GetChild(int index) => _children[index];

    public void SetParent(Transform p)
    {
        var worldPosition = position;
        bool wasActive = _gameObject.activeInHierarchy;
        AttachTo(p);
        position = worldPosition;
        Host.ActiveChanged(_gameObject, wasActive);
    }

    public void SetAsFirstSibling()
    {
        _parent?._children.Remove(this);
        _parent?._children.Insert(0, this);
    }

    public Transform Find(string n)
    {
        var current = this;
        foreach (var part in n.Split('/')) current = current?._children.FirstOrDefault(child => child.name == part);
        return current;
    }

    // Unlike SetParent: keeps the local position and sends no messages.
    internal void AttachTo(Transform newParent)
    {
        if (_parent is null) Host._roots.Remove(_gameObject);
        else _parent._children.Remove(this);
        _parent = newParent;
        if (newParent is null) Host._roots.Add(_gameObject);
        else newParent._children.Add(this);
    }
}

public class Behaviour : Component
{
    [SerializeField] internal bool _enabled = true;
    public bool isActiveAndEnabled => _enabled && _gameObject.activeInHierarchy;

    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value) return;
            _enabled = value;
            if (this is MonoBehaviour script)
            {
                if (value) Host.EnableScript(script);
                else Host.DisableScript(script);
            }
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool _awakeCalled, _onEnableCalled, _startCalled;
    internal List<Coroutine> _coroutines = new();

    public static void print(object message) => Debug.Log(message);

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine();
        coroutine._stack.Push(routine);
        if (coroutine.Advance()) _coroutines.Add(coroutine);
        return coroutine;
    }

    public void StopAllCoroutines() => _coroutines.Clear();

    /// <summary>
    /// Invoke runs as a coroutine here, so StopAllCoroutines also cancels it; in Unity,
    /// StopAllCoroutines leaves an Invoke pending and only CancelInvoke stops it.
    /// </summary>
    public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

    IEnumerator InvokeLater(string methodName, float delay)
    {
        yield return new WaitForSeconds(delay);
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        GetType().GetMethod(methodName, flags).Invoke(this, null);
    }
}

public class YieldInstruction;

public sealed class WaitForSeconds(float seconds) : YieldInstruction
{
    internal float _duration = seconds, _resumeTime;
}

public sealed class Coroutine : YieldInstruction
{
    internal Stack<IEnumerator> _stack = new();
    internal object _waitingFor;
    internal bool _done;
    internal int _lastRunFrame;

    // Runs to the next yield that waits; false once finished.
    internal bool Advance()
    {
        _lastRunFrame = Host._frameCount;
        try
        {
            bool stillWaiting = _waitingFor is WaitForSeconds wait && Time.time < wait._resumeTime
                || _waitingFor is Coroutine awaited && !awaited._done;
            if (stillWaiting) return true;
            while (_stack.Count > 0)
            {
                if (!_stack.Peek().MoveNext())
                {
                    _stack.Pop();
                    continue;
                }
                _waitingFor = _stack.Peek().Current;
                if (_waitingFor is IEnumerator nested) _stack.Push(nested);
                else if (!(_waitingFor is Coroutine other && other._done))
                {
                    if (_waitingFor is WaitForSeconds newWait) newWait._resumeTime = Time.time + newWait._duration;
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        _done = true;
        return false;
    }
}

public class ScriptableObject : Object
{
    /// <summary>
    /// Unlike Unity, no Awake or OnEnable message is sent to the new ScriptableObject.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}
