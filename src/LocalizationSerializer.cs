/*
 * Converts the localization table to and from a compact binary form. The form is an Int32 entry
 * count followed by each key and value as length-prefixed strings, read back in the same order
 * they were written.
 */
using System.Collections.Generic;
using System.IO;

public static class LocalizationSerializer
{
    public static void Serialize(Dictionary<string, string> dictionary, Stream stream)
    {
        var writer = new BinaryWriter(stream);
        writer.Write(dictionary.Count);

        foreach (var pair in dictionary)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }

        writer.Flush();
    }

    public static Dictionary<string, string> Deserialize(Stream stream)
    {
        var reader = new BinaryReader(stream);

        var count = reader.ReadInt32();
        var result = new Dictionary<string, string>(count);
        
        for (var i = 0; i < count; i++)
        {
            var key = reader.ReadString();
            var value = reader.ReadString();

            // Add throws on a repeated key, so a stream containing duplicate keys fails to load.
            result.Add(key, value);
        }

        return result;
    }
}
