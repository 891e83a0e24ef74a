/*
 * Static helpers that add a file extension to a path and open a FileStream inside a relative
 * "Resources" folder.
 */
using System.IO;

public static class FileManager
{
    public static string AppendExtension(string path, string extension, bool forceExtension = true)
    {
        // The comparison is exact and includes the dot, so "a.XML" checked against ".xml" becomes
        // "a.XML.xml".
        bool correct = Path.GetExtension(path) == extension;
        if (!correct)
        {
            path += extension;
            correct = true;
        }

        //little bit dumb code
        if (forceExtension && !correct)
        {
            path += extension;
        }

        return path;
    }

    public static Stream GetResourcesStream(string path, FileMode mode = FileMode.Open)
    {
        // The combined path is relative, so it is resolved against the process working directory.
        // With the default FileMode.Open, a missing file makes the FileStream constructor throw.
        path = Path.Combine("Resources", path);
        return new FileStream(path, mode);
    }
}
