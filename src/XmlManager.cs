/*
 * Reads and writes XmlSerializer data in the relative Resources folder, at arbitrary file paths
 * and in strings. Every read goes through CreateReader, which turns off DTD processing and
 * external resolution. LoadFromFile returns null and logs an error when the file is missing.
 * LoadFromString catches and logs deserialization errors and returns null.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public static class XmlManager
{
    public static T LoadFromResources<T>(string filePath, bool logExistsError = true) where T : class
    {
        T result = null;

        using (var stream = FileManager.GetResourcesStream(filePath))
        {
            if (stream == null)
            {
                if (logExistsError)
                {
                    Log.Error("Couldn't find file '" + filePath + "'");
                }
                return null;
            }

            // Unlike LoadFromString, an exception from deserializing malformed XML here is not
            // caught and leaves the method.
            result = new XmlSerializer(typeof(T)).Deserialize(CreateReader(stream)) as T;
        }

        return result;
    }

    public static T LoadFromFile<T>(string path, bool showLoadErrors = true) where T : class
    {
        if (!File.Exists(path))
        {
            if(showLoadErrors)
            {
                Log.Error("File " + path + " does not exist!");
            }

            return null;
        }

        // The file is read whole into a string and parsed through LoadFromString, so parse errors
        // are logged rather than thrown.
        var line = string.Empty;
        using (var str = new StreamReader(path))
        {
            line = str.ReadToEnd();
        }

        return LoadFromString<T>(line);
    }

    public static T LoadFromString<T>(string value) where T : class
    {
        T result = null;

        using (var stream = new MemoryStream())
        using (var writer = new StreamWriter(stream) { AutoFlush = true })
        {
            // AutoFlush pushes the text into the MemoryStream immediately, and Position is rewound
            // to 0 so the reader starts at the beginning.
            writer.WriteLine(value);

            stream.Position = 0;
            try
            {
                result = new XmlSerializer(typeof(T)).Deserialize(CreateReader(stream)) as T;
            }
            catch (System.Exception ex)
            {
                Log.Error("Conuldn't deserialize string: '" + value + "':\n" + ex.ToString());
            }
        }

        return result;
    }

    public static void SaveToResources<T>(string filePath, T value, bool logExistsError = true) where T : class
    {
        using (var stream = FileManager.GetResourcesStream(filePath, FileMode.Create))
        {
            if (stream == null)
            {
                if (logExistsError)
                {
                    Log.Error("Couldn't find file '" + filePath + "'");
                }
                return;
            }

            var serializer = new XmlSerializer(typeof(T));
            // FileMode.Create creates the file or truncates an existing one before the XML is
            // written.
            serializer.Serialize(stream, value);

            stream.Flush();
            stream.Position = 0;
        }
    }

    public static string SaveToString<T>(T value)
    {
        var result = string.Empty;

        var serializer = new XmlSerializer(typeof(T));
        using (var stream = new MemoryStream())
        {
            serializer.Serialize(stream, value);

            stream.Flush();

            stream.Position = 0;
            // Position is rewound after serializing so that ReadToEnd sees the whole XML document.
            result = new StreamReader(stream).ReadToEnd();
        }

        return result;
    }

    static XmlReader CreateReader(Stream stream)
    {
        var settings = new XmlReaderSettings();
        // With no resolver and DTDs prohibited, a document containing a DOCTYPE fails to parse and
        // external entities are never fetched.
        settings.XmlResolver = null;
        settings.DtdProcessing = DtdProcessing.Prohibit;
        return XmlReader.Create(stream, settings);
    }
}
