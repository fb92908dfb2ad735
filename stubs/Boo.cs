// Small working replacement for the Boo runtime pieces (Boo.Lang, Boo.Lang.Runtime) that the
// UnityScript-compiled files in src/ call: the duck-typing mark and the late-bound operators.
using System;

namespace Boo.Lang {

[AttributeUsage(AttributeTargets.All)]
public class DuckTypedAttribute : Attribute {}

}

namespace Boo.Lang.Runtime {

public static class RuntimeServices {
    /// <summary>
    /// Numbers of different types compare by value, so a boxed 0f equals 0.
    /// </summary>
    public static bool EqualityOperator (object lhs, object rhs) {
        if (IsNumber(lhs) && IsNumber(rhs)) return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
        return Equals(lhs, rhs);
    }

    private static bool IsNumber (object value) {
        return value != null && value.GetType().IsPrimitive && !(value is bool) && !(value is char);
    }

    public static int UnboxInt32 (object value) {
        return Convert.ToInt32(value);
    }

    public static object Coerce (object value, Type toType) {
        if (value == null || toType.IsInstanceOfType(value)) return value;
        return Convert.ChangeType(value, toType);
    }
}

}
