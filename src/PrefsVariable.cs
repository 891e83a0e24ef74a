/*
 * Stores one typed value in PlayerPrefs under its own key and keeps it in memory as a HashedValue.
 * Each stored string is the key name followed by the value text, optionally passed through
 * CipherQueen.Encrypt. Loading reverses this and strips the name prefix. Int and float values
 * travel as invariant-culture text, so a missing key reads back as the encoded default.
 */
using System.Globalization;
using UnityEngine;

public class PrefsVariable<T> : TypeCaller<T>
{
    private string Name;
    private string DefaultString;
    private HashedValue<T> HashedValue;
    private bool Encrypt = true;

    /// <summary>
    /// The constructor's saveImmediately argument, default false, overwrites this true initializer.
    /// When it is off, PlayerPrefs are only flushed by SaveToDisk.
    /// </summary>
    public bool SaveImmediately = true;

    public PrefsVariable(string name, T defaultValue, bool encrypt = true, bool saveImmediately = false)
    {
        Init(name, defaultValue, encrypt);

        SaveImmediately = saveImmediately;
        // Load must run after Init, because LoadString passes DefaultString as the PlayerPrefs
        // fallback for a missing key.
        Load();
    }

    public static void SaveToDisk()
    {
        Log.Write("Saving data to disk", false);
        PlayerPrefs.Save();
    }

    public T Value
    {
        get { return HashedValue.Value; }
        set
        {
            // Each assignment writes to PlayerPrefs at once, while reading never touches
            // PlayerPrefs.
            HashedValue.Value = value;
            Save();
        }
    }

    public void DeletePrefs()
    {
        PlayerPrefs.DeleteKey(Name);
    }

    void Init(string name, T defaultValue, bool encrypt)
    {
        TypeCode = System.Type.GetTypeCode(typeof(T));
        Name = name;
        Encrypt = encrypt;
        HashedValue = new HashedValue<T>(defaultValue);

        SetDefaultValue(defaultValue);
    }

    void Save()
    {
        //write local value
        CallSave(HashedValue.Value);

        if (SaveImmediately)
        {
            SaveToDisk();
        }
    }

    protected override void SaveValue(int value)
    {
        SaveValue(value.ToString(CultureInfo.InvariantCulture));
    }

    protected override void SaveValue(float value)
    {
        //save perfect float point value - rounding error is bad
        SaveValue(value.ToString("R", CultureInfo.InvariantCulture));
    }

    protected override void SaveValue(string value)
    {
        var result = SetResult(value);
        // Without encryption, Name "coins" and value 5 are stored as "coins5".
        PlayerPrefs.SetString(Name, Encrypt ? CipherQueen.Encrypt(result) : result);
    }

    //load value to local variables from disk
    void Load()
    {
        HashedValue.Value = CallLoad();
    }

    protected override int LoadInt()
    {
        // Both sides use the invariant culture, so the text reads back on any device.
        return System.Convert.ToInt32(LoadString(), CultureInfo.InvariantCulture);
    }

    protected override float LoadFloat()
    {
        return System.Convert.ToSingle(LoadString(), CultureInfo.InvariantCulture);
    }

    protected override string LoadString()
    {
        var str = PlayerPrefs.GetString(Name, DefaultString);
        var process = Encrypt ? CipherQueen.Decrypt(str) : str;

        return ParseResult(process);
    }

    void SetDefaultValue(T defaultValue)
    {
        ParseAndCall(defaultValue, SetDefault, SetDefault, SetDefault);
    }

    void SetDefault(int value)
    {
        SetDefault(value.ToString(CultureInfo.InvariantCulture));
    }

    void SetDefault(float value)
    {
        SetDefault(value.ToString("R", CultureInfo.InvariantCulture));
    }

    void SetDefault(string value)
    {
        var result = SetResult(value);
        DefaultString = Encrypt ? CipherQueen.Encrypt(result) : result;
    }

    string ParseResult(string value)
    {
        // For int and float variables, the empty text returned here then reaches Convert, which
        // throws a FormatException.
        if (value.Length < Name.Length)
        {
            Log.Error("Cant parse " + Name + " value '" + value + "', it's length is too small");
            return string.Empty;
        }

        // Only the prefix length is removed and its text is not compared, e.g. "coins5" under Name
        // "coins" gives "5".
        return value.Substring(Name.Length, value.Length - Name.Length);
    }

    string SetResult(string value)
    {
        return Name + value;
    }
}
