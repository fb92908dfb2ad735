// Small working replacement for the UnityScript runtime pieces (UnityScript.Lang) that Control.cs
// calls: its dynamic Array and the late-bound call of a method by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityScript.Lang {

public class Array {
    private List<object> items = new List<object>();

    public int length {
        get { return items.Count; }
    }

    public object this[int index] {
        get { return items[index]; }
    }

    public void Push (object value) {
        items.Add(value);
    }
}

public static class UnityRuntimeServices {
    /// <summary>
    /// Calls target's method of that name, the overload chosen by the arguments' runtime types;
    /// trailing arguments are packed into a params array.
    /// </summary>
    public static object Invoke (object target, string name, object[] args, Type scriptBaseType) {
        foreach (MethodInfo m in target.GetType().GetMethods()) {
            if (m.Name != name) continue;
            ParameterInfo[] ps = m.GetParameters();
            bool packs = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
            int fixedCount = packs ? ps.Length - 1 : ps.Length;
            if (args.Length < fixedCount || (!packs && args.Length != fixedCount)) continue;

            bool fits = true;
            for (int i = 0; i < fixedCount; i++) {
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) fits = false;
            }
            if (!fits) continue;

            object[] call = args;
            if (packs) {
                System.Array rest = System.Array.CreateInstance(ps[fixedCount].ParameterType.GetElementType(), args.Length - fixedCount);
                System.Array.Copy(args, fixedCount, rest, 0, rest.Length);
                call = new object[ps.Length];
                System.Array.Copy(args, call, fixedCount);
                call[fixedCount] = rest;
            }
            return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, call, null);
        }
        throw new MissingMethodException(target.GetType().Name, name);
    }
}

}
