using System;
using System.Text;

/// <summary>
/// The stored prefs format: UTF-8 bytes XORed with a fixed key, then Base64.
/// </summary>
public static class CipherQueen
{
    private const string Key = "CipherQueen";

    public static string Encrypt(string value)
    {
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value)));
    }

    public static string Decrypt(string value)
    {
        return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(value)));
    }

    static byte[] Xor(byte[] bytes)
    {
        for (var i = 0; i < bytes.Length; i++)
        {
            bytes[i] ^= (byte)Key[i % Key.Length];
        }
        return bytes;
    }
}
