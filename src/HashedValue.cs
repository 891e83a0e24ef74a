using System.Collections.Generic;

/// <summary>
/// Keeps a hash beside the value and logs an error when they no longer agree, that is when the
/// value was changed in memory behind its back.
/// </summary>
public class HashedValue<T>
{
    private T StoredValue;
    private int Hash;

    public HashedValue(T value)
    {
        Value = value;
    }

    public T Value
    {
        get
        {
            if (GetHash(StoredValue) != Hash)
            {
                Log.Error("Hashed value " + StoredValue + " doesn't match its hash");
            }
            return StoredValue;
        }
        set
        {
            StoredValue = value;
            Hash = GetHash(value);
        }
    }

    static int GetHash(T value)
    {
        return EqualityComparer<T>.Default.GetHashCode(value);
    }
}
