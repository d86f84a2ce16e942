// Stand-in for the NGUI UI library's EventDelegate: a callback, or a target and a method name found by reflection.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    private Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    /// <summary>Runs the callback or the target's method; returns whether something ran.</summary>
    public bool Execute(params object[] args)
    {
        if (args == null) args = new object[0];
        if (callback != null)
        {
            callback();
            return true;
        }
        if (target == null || string.IsNullOrEmpty(methodName)) return false;

        MethodInfo withArgs = null, noArgs = null;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != methodName) continue;
                int count = m.GetParameters().Length;
                if (withArgs == null && count == args.Length && Adapt(m, args) != null) withArgs = m;
                if (noArgs == null && count == 0) noArgs = m;
            }
        }
        if (withArgs != null) withArgs.Invoke(target, Adapt(withArgs, args));
        else if (noArgs != null) noArgs.Invoke(target, null);
        else return false;
        return true;
    }

    /// <summary>The arguments as the method's parameters take them: a component argument stands for its
    /// object, so a parameter of another component type gets that object's component; null if none fits.</summary>
    private static object[] Adapt(MethodInfo m, object[] args)
    {
        var parameters = m.GetParameters();
        var result = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            System.Type type = parameters[i].ParameterType;
            object arg = args[i];
            if (arg != null && !type.IsInstanceOfType(arg) && arg is Component c) arg = c.gameObject.GetComponent(type);
            if (arg != null && !type.IsInstanceOfType(arg)) return null;
            result[i] = arg;
        }
        return result;
    }

    /// <summary>Runs every delegate of the list (a copy, so the list may change meanwhile).</summary>
    public static void Execute(List<EventDelegate> list, params object[] args)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null) del.Execute(args);
        }
    }
}
