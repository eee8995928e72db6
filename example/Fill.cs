// What a Unity scene gives every component: each unset serialized reference filled, as a scene holds one, so that
// the scene builder spells out only the values, arrays and links that matter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Fill
{
    static readonly Assembly engine = typeof(GameObject).Assembly;

    /// <summary>
    /// For every game component under <paramref name="_root"/>: a null string, array, list or serializable value
    /// becomes an empty one; a null GameObject, Transform or engine component becomes a new child that holds it;
    /// a null game component is linked to the one of that type under the root, if there is one. Fields named in
    /// <paramref name="_leaveNull"/> ("Type.field") stay as they are.
    /// </summary>
    public static void All(GameObject _root, params string[] _leaveNull)
    {
        HashSet<Component> done = new HashSet<Component>();
        bool more = true;
        while (more)
        {
            more = false;
            foreach (Component component in _root.GetComponentsInChildren<Component>(true))
            {
                if (component.GetType().Assembly != engine && done.Add(component))
                {
                    One(_root, component, _leaveNull);
                    more = true;
                }
            }
        }
    }

    static void One(GameObject _root, Component _component, string[] _leaveNull)
    {
        foreach (FieldInfo field in Fields(_component.GetType()))
        {
            if (field.GetValue(_component) is object existing && !(existing is Object unityObject && unityObject == null))
            {
                continue;
            }
            if (_leaveNull.Contains(field.DeclaringType.Name + "." + field.Name))
            {
                continue;
            }
            object value = Make(_root, _component, field.FieldType, field.Name);
            if (value != null)
            {
                field.SetValue(_component, value);
            }
        }
    }

    /// <summary>Serialized as Unity does: public or [SerializeField], not static, const, readonly or [NonSerialized]; [HideInInspector] references are the code's to set.</summary>
    static IEnumerable<FieldInfo> Fields(Type _type)
    {
        for (Type type = _type; type != null && type.Assembly != engine; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute))
                    && !(field.IsDefined(typeof(HideInInspector)) && typeof(Object).IsAssignableFrom(field.FieldType))
                    && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    yield return field;
                }
            }
        }
    }

    static object Make(GameObject _root, Component _owner, Type _type, string _name)
    {
        if (_type == typeof(string))
        {
            return "";
        }
        if (_type.IsArray)
        {
            return Array.CreateInstance(_type.GetElementType(), 0);
        }
        if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>))
        {
            return Activator.CreateInstance(_type);
        }
        if (_type == typeof(GameObject))
        {
            return Child(_owner, _name).gameObject;
        }
        if (typeof(Transform).IsAssignableFrom(_type))
        {
            return _type == typeof(RectTransform) ? Child(_owner, _name).gameObject.AddComponent<RectTransform>() : Child(_owner, _name);
        }
        if (typeof(Component).IsAssignableFrom(_type))
        {
            if (_type.Assembly != engine)
            {
                return _root.GetComponentsInChildren<Component>(true).FirstOrDefault(c => _type.IsInstanceOfType(c));
            }
            Type concrete = Concrete(_type);
            return concrete == null ? null : Child(_owner, _name).gameObject.AddComponent(concrete);
        }
        if (_type == typeof(Material))
        {
            return new Material((Shader)null) { name = _name };
        }
        if (_type == typeof(Mesh))
        {
            return new Mesh();
        }
        if (!typeof(Object).IsAssignableFrom(_type) && _type.IsClass && !_type.IsAbstract && _type.IsDefined(typeof(SerializableAttribute))
            && _type.GetConstructor(Type.EmptyTypes) != null)
        {
            return Activator.CreateInstance(_type);
        }
        return null;
    }

    static Type Concrete(Type _type)
    {
        if (!_type.IsAbstract)
        {
            return _type;
        }
        if (_type == typeof(Renderer))
        {
            return typeof(MeshRenderer);
        }
        if (_type == typeof(Collider))
        {
            return typeof(BoxCollider);
        }
        if (typeof(UnityEngine.UI.Graphic).IsAssignableFrom(_type))
        {
            return typeof(UnityEngine.UI.Image);
        }
        return null;
    }

    static Transform Child(Component _owner, string _name)
    {
        GameObject child = new GameObject(_name);
        child.transform.SetParent(_owner.transform, false);
        return child.transform;
    }
}
