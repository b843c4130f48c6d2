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
    internal List<Delegate> _l = new();

    public void RemoveAllListeners() => _l.Clear();

    internal UnityEventBase Clone(Dictionary<object, object> m)
    {
        var n = (UnityEventBase)Activator.CreateInstance(GetType(), true);
        n._l = _l.Select(d => d.Target is Object o && m.TryGetValue(o, out var t) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d).ToList();
        return n;
    }

    internal void Fire<T>(Action<T> call) where T : Delegate
    {
        foreach (T d in _l.ToArray()) Host.Safe(() => call(d));
    }
}

public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => _l.Add(call);
    public void RemoveListener(UnityAction call) => _l.Remove(call);
    public void Invoke() => Fire<UnityAction>(d => d());
}

public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => _l.Add(call);
    public void RemoveListener(UnityAction<T0> call) => _l.Remove(call);
    public void Invoke(T0 arg0) => Fire<UnityAction<T0>>(d => d(arg0));
}

public class UnityEvent<T0, T1> : UnityEventBase
{
    public void AddListener(UnityAction<T0, T1> call) => _l.Add(call);
    public void RemoveListener(UnityAction<T0, T1> call) => _l.Remove(call);
    public void Invoke(T0 arg0, T1 arg1) => Fire<UnityAction<T0, T1>>(d => d(arg0, arg1));
}
