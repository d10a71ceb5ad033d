// The host's tools for building scenes as Unity's scene files would: objects, serialized fields (blank
// engine objects for the ones a builder leaves unset) and buttons wired to script methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class SceneKit
{
    /// <summary>The scene's buttons by the script and the call ("method args") they are wired to.</summary>
    public static readonly Dictionary<(Component, string), List<Button>> WiredButtons = new Dictionary<(Component, string), List<Button>>();

    public static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    /// <summary>Gives every still-null serialized field of an engine type (and SpineHandler, a skeleton
    /// wrapper) a fresh blank object under the component's object; arrays get the given lengths.</summary>
    public static T Fill<T>(T component, params (string field, int length)[] arrays) where T : Component
    {
        foreach (FieldInfo f in SerializedFields(component.GetType()))
        {
            if (f.GetValue(component) != null) continue;
            Type type = f.FieldType;
            if (type.IsArray)
            {
                int length = arrays.FirstOrDefault(a => a.field == f.Name).length;
                Array array = Array.CreateInstance(type.GetElementType(), length);
                for (int i = 0; i < length; i++) array.SetValue(Blank(type.GetElementType(), f.Name + i, component.transform), i);
                f.SetValue(component, array);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                f.SetValue(component, Activator.CreateInstance(type));
            }
            else
            {
                f.SetValue(component, Blank(type, f.Name, component.transform));
            }
        }
        return component;
    }

    private static object Blank(Type type, string name, Transform parent)
    {
        if (type == typeof(string)) return name;
        if (type == typeof(GameObject)) return Make(name, parent);
        if (type == typeof(Sprite)) return new Sprite { name = name };
        if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
        if (type == typeof(SpineHandler)) return Skeleton(name, parent);
        if (!typeof(Component).IsAssignableFrom(type) || type.Assembly != typeof(Component).Assembly) return null;
        GameObject go = Make(name, parent);
        if (type == typeof(Transform)) return go.transform;
        if (type == typeof(Button)) go.AddComponent<Image>();
        return go.AddComponent(type);
    }

    /// <summary>A Spine skeleton with its handler; durations: animation name, seconds, ...</summary>
    public static SpineHandler Skeleton(string name, Transform parent, params object[] durations)
    {
        var skeleton = Add<SkeletonAnimation>(name, parent);
        for (int i = 0; i + 1 < durations.Length; i += 2) skeleton.animationDurations[(string)durations[i]] = Convert.ToSingle(durations[i + 1]);
        return skeleton.gameObject.AddComponent<SpineHandler>();
    }

    public static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
            }
        }
    }

    /// <summary>Sets a serialized field, private ones included.</summary>
    public static void Set(object target, string field, object value)
    {
        SerializedFields(target.GetType()).First(f => f.Name == field).SetValue(target, value);
    }

    public static T Get<T>(object target, string field)
    {
        return (T)SerializedFields(target.GetType()).First(f => f.Name == field).GetValue(target);
    }

    /// <summary>Adds a listener calling the method, as a button's OnClick list in the scene does.</summary>
    public static Button Wire(Button button, Component target, string method, params object[] args)
    {
        button.onClick.AddListener(() => Invoke(target, method, args.Select(a => a.ToString()).ToArray()));
        var key = (target, Key(method, args.Select(a => a.ToString())));
        if (!WiredButtons.ContainsKey(key)) WiredButtons[key] = new List<Button>();
        WiredButtons[key].Add(button);
        return button;
    }

    public static string Key(string method, IEnumerable<string> args)
    {
        return (method + " " + string.Join(" ", args)).Trim();
    }

    /// <summary>A new object with an Image and a Button.</summary>
    public static Button Btn(string name, Transform parent)
    {
        return Add<Image>(name, parent).gameObject.AddComponent<Button>();
    }

    /// <summary>Calls a script method by name with text arguments converted to its parameter types.</summary>
    public static void Invoke(Component target, string method, string[] args)
    {
        MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length)
            ?? throw new MissingMethodException(target.GetType().Name + "." + method + " with " + args.Length + " argument(s)");
        object[] values = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum
            ? Enum.Parse(p.ParameterType, args[i], true)
            : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        m.Invoke(target, values);
    }
}
