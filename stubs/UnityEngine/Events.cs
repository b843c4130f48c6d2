// Stand-in for Unity's UnityAction and UnityEvent (engine stub).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

public abstract class UnityEventBase
{
    internal List<Delegate> _listeners = new();

    public void RemoveAllListeners() => _listeners.Clear();

    /// <summary>
    /// Keeps every listener in the copy, pointing those on cloned objects at their clones; in Unity
    /// a copied event holds only listeners set in the Inspector, not those added by AddListener.
    /// </summary>
    internal UnityEventBase Clone(Dictionary<object, object> clones)
    {
        var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
        copy._listeners = _listeners.Select(listener =>
            listener.Target is Object target && clones.TryGetValue(target, out var clone)
                ? Delegate.CreateDelegate(listener.GetType(), clone, listener.Method)
                : listener).ToList();
        return copy;
    }

    internal void Fire<T>(Action<T> call) where T : Delegate
    {
        foreach (T listener in _listeners.ToArray()) Host.RunSafely(() => call(listener));
    }
}

public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => _listeners.Add(call);
    public void RemoveListener(UnityAction call) => _listeners.Remove(call);
    public void Invoke() => Fire<UnityAction>(d => d());
}

public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
    public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
    public void Invoke(T0 arg0) => Fire<UnityAction<T0>>(d => d(arg0));
}

public class UnityEvent<T0, T1> : UnityEventBase
{
    public void AddListener(UnityAction<T0, T1> call) => _listeners.Add(call);
    public void RemoveListener(UnityAction<T0, T1> call) => _listeners.Remove(call);
    public void Invoke(T0 arg0, T1 arg1) => Fire<UnityAction<T0, T1>>(d => d(arg0, arg1));
}
