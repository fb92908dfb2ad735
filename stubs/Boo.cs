// Small working replacement for the Boo runtime pieces (Boo.Lang, Boo.Lang.Runtime) that the
// UnityScript-compiled files in src/ call: the duck-typing mark and the late-bound conversions.
using System;

namespace Boo.Lang {

[AttributeUsage(AttributeTargets.All)]
public class DuckTypedAttribute : Attribute {}

}

namespace Boo.Lang.Runtime {

public static class RuntimeServices {
    public static int UnboxInt32 (object value) {
        return Convert.ToInt32(value);
    }

    public static object Coerce (object value, Type toType) {
        if (value == null || toType.IsInstanceOfType(value)) return value;
        return Convert.ChangeType(value, toType);
    }
}

}
