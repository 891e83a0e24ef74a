/*
 * Leaves the storage to subclasses, which set TypeCode for T and implement the three SaveValue
 * overloads and three Load methods. CallSave and CallLoad pick the overload from TypeCode and cast
 * through object to move between T and int, float or string.
 */
using System;

/// <summary>
/// Routes a value of type T to the int, float or string overload; other types are not supported.
/// </summary>
public abstract class TypeCaller<T>
{
    /// <summary>
    /// Must describe T; otherwise the unboxing casts below throw InvalidCastException.
    /// </summary>
    protected TypeCode TypeCode;

    protected void CallSave(T value)
    {
        // The method group SaveValue binds to the overload that matches each delegate type.
        ParseAndCall(value, SaveValue, SaveValue, SaveValue);
    }

    protected T CallLoad()
    {
        switch (TypeCode)
        {
            case TypeCode.Int32:
                // Cast via object, because C# won't convert int to a generic T directly.
                return (T)(object)LoadInt();
            case TypeCode.Single:
                return (T)(object)LoadFloat();
            case TypeCode.String:
                return (T)(object)LoadString();
            default:
                // Returns 0 or null, the default of T, after logging.
                Log.Error("Unsupported type: " + typeof(T));
                return default(T);
        }
    }

    protected void ParseAndCall(T value, Action<int> intAction, Action<float> floatAction, Action<string> stringAction)
    {
        switch (TypeCode)
        {
            case TypeCode.Int32:
                intAction((int)(object)value);
                break;
            case TypeCode.Single:
                floatAction((float)(object)value);
                break;
            case TypeCode.String:
                stringAction((string)(object)value);
                break;
            default:
                Log.Error("Unsupported type: " + typeof(T));
                break;
        }
    }

    protected abstract void SaveValue(int value);
    protected abstract void SaveValue(float value);
    protected abstract void SaveValue(string value);

    protected abstract int LoadInt();
    protected abstract float LoadFloat();
    protected abstract string LoadString();
}
