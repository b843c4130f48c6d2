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
    internal static bool _buildingScene;
    internal static int _frameCount;
    internal static string _sceneToLoad;
    static GameObject _prefabHolder;
    static HashSet<(SphereCollider, SphereCollider)> _touching = new();
    static Dictionary<(Type, string), MethodInfo> _methodCache = new();

    internal const BindingFlags DeclaredMembers =
        BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static List<GameObject> Roots() =>
        _roots.Where(root => !root._dontDestroyOnLoad).Concat(_roots.Where(root => root._dontDestroyOnLoad)).ToList();

    static IEnumerable<GameObject> ActiveSubtree(GameObject root) =>
        root.activeInHierarchy
            ? root._transform._children.SelectMany(child => ActiveSubtree(child._gameObject)).Prepend(root)
            : [];

    internal static List<GameObject> ActiveObjects() => Roots().SelectMany(ActiveSubtree).ToList();
    static List<MonoBehaviour> Scripts(GameObject target) => target._components.OfType<MonoBehaviour>().ToList();
    static List<MonoBehaviour> ActiveScripts() => ActiveObjects().SelectMany(Scripts).ToList();

    public static void Step(float dt)
    {
        _frameCount++;
        Time.time += dt;
        Time.deltaTime = Time.unscaledDeltaTime = dt;
        if (_sceneToLoad != null) SceneManager.LoadPendingScene();
        foreach (var script in ActiveScripts())
            if (script._onEnableCalled && !script._startCalled)
            {
                script._startCalled = true;
                Call(script, "Start");
            }
        foreach (var script in ActiveScripts())
            if (script._onEnableCalled && script._startCalled) Call(script, "Update");
        // Coroutines started during this frame have already run in it.
        foreach (var script in ActiveScripts())
            foreach (var coroutine in script._coroutines.ToArray())
                if (script._gameObject.activeInHierarchy && coroutine._lastRunFrame != _frameCount && !coroutine.Advance())
                    script._coroutines.Remove(coroutine);
        SendTriggerEnters();
        GUI.Labels.Clear();
        // OnGUI runs once per frame here, while Unity may call it several times per frame, once
        // for each GUI event.
        foreach (var script in ActiveScripts()) if (script._onEnableCalled) Call(script, "OnGUI");
        if (_sceneToLoad != null) SceneManager.LoadPendingScene();
    }

    /// <summary>
    /// Only sphere colliders are tested, by comparing centre distance with the sum of the radii,
    /// and only entry is reported; Unity also tests other collider shapes, needs a trigger
    /// collider, and sends OnTriggerStay and OnTriggerExit.
    /// </summary>
    static void SendTriggerEnters()
    {
        var colliders = ActiveObjects().SelectMany(gameObject => gameObject._components).OfType<SphereCollider>().ToList();
        var touching = new HashSet<(SphereCollider, SphereCollider)>();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                var (a, b) = (colliders[i], colliders[j]);
                if (!(HasRigidbody(a) || HasRigidbody(b))) continue;
                if (Vector3.Distance(a.transform.position, b.transform.position) > a.radius + b.radius) continue;
                if (!touching.Add((a, b)) || _touching.Contains((a, b))) continue;
                foreach (var script in Scripts(a._gameObject)) Call(script, "OnTriggerEnter", b);
                foreach (var script in Scripts(b._gameObject)) Call(script, "OnTriggerEnter", a);
            }
        _touching = touching;
    }

    static bool HasRigidbody(Component component)
    {
        for (var transform = component.transform; transform != null; transform = transform._parent)
            if (transform.GetComponent<Rigidbody>() != null) return true;
        return false;
    }

    public static void Quit()
    {
        QuitRequested = true;
        var messages = new[] { ("OnApplicationFocus", false), ("OnApplicationPause", true), ("OnApplicationQuit", true) };
        foreach (var (message, argument) in messages)
            foreach (var script in ActiveScripts()) if (script._onEnableCalled) Call(script, message, argument);
        foreach (var root in Roots()) Object.Destroy(root);
    }

    public static void Tap(GameObject g)
    {
        // Unlike Unity, OnMouseDown here needs no collider on the object.
        if (g.activeInHierarchy) foreach (var script in Scripts(g)) Call(script, "OnMouseDown");
    }

    // Keeps a prefab under an inactive holder: it stays activeSelf but never runs.
    public static void Prefab(GameObject g)
    {
        _prefabHolder ??= new GameObject("Prefabs", false) { _activeSelf = false };
        g._transform.SetParent(_prefabHolder._transform);
        g._activeSelf = true;
    }

    internal static void ActiveChanged(GameObject target, bool wasActive)
    {
        if (wasActive == target.activeInHierarchy) return;
        if (wasActive) DeactivateHierarchy(target);
        else ActivateHierarchy(target);
    }

    internal static void ActivateHierarchy(GameObject target)
    {
        if (_buildingScene || !target.activeInHierarchy) return;
        foreach (var script in Scripts(target)) EnableScript(script);
        foreach (var child in target._transform._children.ToList()) ActivateHierarchy(child._gameObject);
    }

    static void DeactivateHierarchy(GameObject target)
    {
        foreach (var script in Scripts(target))
        {
            DisableScript(script);
            script._coroutines.Clear();
        }
        foreach (var child in target._transform._children.ToList()) DeactivateHierarchy(child._gameObject);
    }

    // Awake once; then OnEnable, unless Awake disabled or destroyed it.
    internal static void EnableScript(MonoBehaviour script)
    {
        if (_buildingScene || script._destroyed || !script._gameObject.activeInHierarchy) return;
        if (!script._awakeCalled)
        {
            script._awakeCalled = true;
            Call(script, "Awake");
        }
        if (script._enabled && !script._onEnableCalled && !script._destroyed && script._gameObject.activeInHierarchy)
        {
            script._onEnableCalled = true;
            Call(script, "OnEnable");
        }
    }

    internal static void DisableScript(MonoBehaviour script)
    {
        if (!script._onEnableCalled) return;
        script._onEnableCalled = false;
        Call(script, "OnDisable");
    }

    // Of any visibility, in the script's own classes (not MonoBehaviour's).
    internal static void Call(MonoBehaviour script, string message, object argument = null)
    {
        var type = script.GetType();
        if (!_methodCache.TryGetValue((type, message), out var method))
        {
            for (var current = type; method == null && current != typeof(MonoBehaviour); current = current.BaseType)
                method = current.GetMethods(DeclaredMembers).FirstOrDefault(candidate => candidate.Name == message);
            _methodCache[(type, message)] = method;
        }
        if (method != null) RunSafely(() => method.Invoke(script, method.GetParameters().Length > 0 ? [argument] : null));
    }

    // Logs an exception instead of passing it on, as Unity does.
    internal static void RunSafely(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
        }
    }
}
