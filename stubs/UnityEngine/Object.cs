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
    internal bool _destroyed;

    // A component shows its GameObject's name.
    internal virtual Object NameOwner => this;
    public string name { get => NameOwner._name; set => NameOwner._name = value; }

    public static bool operator ==(Object a, Object b) =>
        a is null || a._destroyed ? b is null || b._destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;
    public override bool Equals(object o) => ReferenceEquals(this, o);
    public override int GetHashCode() => base.GetHashCode();

    public static T Instantiate<T>(T original, Transform parent = null) where T : Object => Clone(original, parent, null);

    /// <summary>
    /// The rotation argument is ignored; Unity applies it to the copy.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object =>
        Clone(original, parent, position);

    static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
    {
        var sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
        // Anything that is not a GameObject or Component gets a shallow member copy, so its lists
        // and arrays stay shared with the original; Unity copies the serialized fields of such
        // objects.
        if (sourceRoot is null) return (T)original.MemberwiseClone();
        var clones = new Dictionary<object, object>();
        var copyRoot = CopyHierarchy(sourceRoot, clones);
        copyRoot._name += "(Clone)";
        foreach (var pair in clones)
        {
            if (!(pair.Key is Component source) || source is Transform) continue;
            for (var type = source.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(Host.DeclaredMembers))
                    if (IsCopiedField(field)) field.SetValue(pair.Value, MapToClones(field.GetValue(source), clones));
        }
        copyRoot._transform.AttachTo(parent);
        if (position != null) copyRoot._transform.position = position.Value;
        Host.ActivateHierarchy(copyRoot);
        return (T)clones[original];
    }

    static bool IsCopiedField(FieldInfo field) =>
        !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute))
        && !typeof(Delegate).IsAssignableFrom(field.FieldType)
        && (field.IsPublic || field.IsDefined(typeof(SerializeField)));

    // Component fields are filled in later, by Clone.
    static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> clones)
    {
        var copy = new GameObject(source._name, false) { _activeSelf = source._activeSelf };
        clones[source] = copy;
        clones[source._transform] = copy._transform;
        copy._transform.localPosition = source._transform.localPosition;
        foreach (var component in source._components)
        {
            if (component is Transform) continue;
            var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
            componentCopy._gameObject = copy;
            copy._components.Add(componentCopy);
            clones[component] = componentCopy;
        }
        foreach (var child in source._transform._children)
        {
            var childCopy = CopyHierarchy(child._gameObject, clones)._transform;
            childCopy._parent = copy._transform;
            copy._transform._children.Add(childCopy);
        }
        return copy;
    }

    internal static object MapToClones(object value, Dictionary<object, object> clones)
    {
        if (value is Object obj) return clones.TryGetValue(obj, out var clone) ? clone : value;
        if (value is UnityEventBase unityEvent) return unityEvent.Clone(clones);
        if (value is Array array)
        {
            var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) copy.SetValue(MapToClones(array.GetValue(i), clones), i);
            return copy;
        }
        if (value is IList list)
        {
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (var item in list) copy.Add(MapToClones(item, clones));
            return copy;
        }
        return value;
    }

    /// <summary>
    /// Destruction happens at once, with OnDisable and OnDestroy sent during this call; Unity's
    /// Destroy waits until the end of the current frame.
    /// </summary>
    public static void Destroy(Object o)
    {
        if (!o) return;
        if (o is GameObject gameObject)
        {
            DestroyHierarchy(gameObject);
            gameObject._transform.AttachTo(null);
            Host._roots.Remove(gameObject);
        }
        else if (o is Component component)
        {
            DestroyComponent(component);
            component._gameObject._components.Remove(component);
        }
        o._destroyed = true;
    }

    static void DestroyHierarchy(GameObject root)
    {
        foreach (var component in root._components.ToArray()) DestroyComponent(component);
        foreach (var child in root._transform._children.ToArray()) DestroyHierarchy(child._gameObject);
        root._destroyed = true;
    }

    static void DestroyComponent(Component component)
    {
        if (component is MonoBehaviour script)
        {
            Host.DisableScript(script);
            script._coroutines.Clear();
            if (script._awakeCalled) Host.Call(script, "OnDestroy");
        }
        component._destroyed = true;
    }

    public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o)._dontDestroyOnLoad = true;

    public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

    public static T[] FindObjectsOfType<T>() =>
        Host.ActiveObjects().SelectMany(gameObject => gameObject._components).OfType<T>().ToArray();
}
