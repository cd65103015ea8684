// The host's part, which the engine plays in the real app: loads "Splash", then reads commands from
// standard input, a line at a time, for the frames that pass and what touches, toggles and the
// tracker do. README.md lists the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Splash");
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                Host.Run(line);
            }
            catch (Exception e)
            {
                e = (e as TargetInvocationException)?.InnerException ?? e;
                Console.WriteLine($"{e.GetType().Name}: {e.Message}");
            }
        }
    }
}

/// <summary>
/// Runs one command: "wait S", "show", or "NAME[#K] MEMBER [ARG]".
/// </summary>
public static class Host
{
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        if (words[0] == "show")
            Show(null, "");
        else if (words.Length < 2)
            throw new ArgumentException("commands: wait S | show | NAME[#K] MEMBER [ARG]");
        else if (words[0] == "wait")
            Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        else
            Call(Find(words[0]), words[1], words.Length > 2 ? words[2] : null);
    }

    /// <summary>
    /// NAME#K is the K-th object of that name, in the order the objects were made.
    /// </summary>
    public static GameObject Find(string name)
    {
        string[] parts = name.Split('#');
        int k = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        return Engine.Objects.Where(g => g.name == parts[0]).Skip(k - 1).FirstOrDefault()
            ?? throw new ArgumentException($"no object named {name}");
    }

    static void Show(Transform parent, string indent)
    {
        foreach (GameObject g in Engine.Objects.Where(g => g.activeSelf && g.transform.parent == parent).ToList())
        {
            TextMeshProUGUI text = g.GetComponent<TextMeshProUGUI>();
            Console.WriteLine(indent + g.name + (text == null ? "" : ": " + text.text));
            Show(g.transform, indent + "  ");
        }
    }

    /// <summary>
    /// Calls the method, or sets (with ARG) or prints (without) the property or field, of the object
    /// or of the first of its components that has it.
    /// </summary>
    static void Call(GameObject go, string member, string arg)
    {
        foreach (object target in go.GetComponents<Component>().Prepend<object>(go))
        {
            Type type = target.GetType();
            MethodInfo method = type.GetMethods().FirstOrDefault(m => m.Name == member && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method != null)
            {
                object[] args = arg == null ? null : new[] { Value(arg, method.GetParameters()[0].ParameterType) };
                object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (method.ReturnType != typeof(void))
                    Console.WriteLine(result);
                return;
            }
            PropertyInfo property = type.GetProperty(member);
            FieldInfo field = type.GetField(member);
            if (property != null && arg == null)
                Console.WriteLine(property.GetValue(target));
            else if (property != null)
                property.SetValue(target, Value(arg, property.PropertyType));
            else if (field != null && arg == null)
                Console.WriteLine(field.GetValue(target));
            else if (field != null)
                field.SetValue(target, Value(arg, field.FieldType));
            else
                continue;
            return;
        }
        throw new ArgumentException($"{go.name} has no member {member}");
    }

    /// <summary>
    /// A number, true/false, or the name of an object whose component of the wanted type is passed.
    /// </summary>
    static object Value(string arg, Type type)
    {
        if (type == typeof(GameObject))
            return Find(arg);
        if (typeof(Component).IsAssignableFrom(type))
            return Find(arg).GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType)
                ?? throw new ArgumentException($"{arg} has no {type.Name}");
        return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }
}
