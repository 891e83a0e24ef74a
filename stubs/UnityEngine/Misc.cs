// Part of the stand-in for the Unity engine: Application, Debug, Input, Screen, Cursor, the enums
// and the attributes that the game uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always LinuxPlayer here, whatever machine runs the code.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Always true here, where Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// The machine's UI culture; the invariant culture counts as English.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.Equals(CultureInfo.InvariantCulture))
                {
                    return SystemLanguage.English;
                }
                return Enum.TryParse(new CultureInfo(culture.TwoLetterISOLanguageName).EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// The folder "persistent" under the working directory, made on first use.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.GetFullPath("persistent")).FullName;

        public static void OpenURL(string url)
        {
            // Only prints the address, where Unity opens it with the system's default handler.
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        internal static void Log(string prefix, string message, string stackTrace, LogType type)
        {
            Console.WriteLine(prefix + message);
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log("", Text(message), "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log("Warning: ", Text(message), "", LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Log("Error: ", Text(message), "", LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Log("Exception: ", exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
            Console.WriteLine(exception.StackTrace);
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    /// <summary>
    /// The host sets the input: axes stay until changed, a key is down for the next Step only.
    /// </summary>
    public static class Input
    {
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static Vector3? s_MousePosition;

        public static float GetAxis(string axisName)
        {
            // An axis that was never set gives 0 here, where Unity throws an ArgumentException for
            // an axis name missing from its input settings.
            return s_Axes.TryGetValue(axisName, out float value) ? value : 0;
        }

        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_KeysDown.Contains(key);
        }

        public static void SetKeyDown(KeyCode key)
        {
            s_KeysDown.Add(key);
        }

        /// <summary>
        /// Screen pixels; the screen centre until set.
        /// </summary>
        public static Vector3 mousePosition
        {
            get { return s_MousePosition ?? new Vector3(Screen.width / 2f, Screen.height / 2f); }
            set { s_MousePosition = value; }
        }

        internal static void EndFrame()
        {
            s_KeysDown.Clear();
        }

        internal static void Reset()
        {
            s_Axes.Clear();
            s_KeysDown.Clear();
            s_MousePosition = null;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>
        /// The fullscreen argument is ignored and the size changes at once, where Unity applies a
        /// resolution switch when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        English = 10,
        Russian = 30,
        Unknown = 42,
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public enum CursorLockMode
    {
        Confined = 2,
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped, where Unity keeps it in the attribute's tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>
    /// AddComponent adds the required component first when the object lacks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;

        public RequireComponent(Type requiredComponent)
        {
            m_Type = requiredComponent;
        }
    }
}
