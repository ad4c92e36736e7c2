// Stand-in for the Unity engine: time, coroutine waits, the log, the application and the
// attributes that the scripts carry.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Set by StandIn.StepFrame: deltaTime is the frame's real seconds times timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1.0F;
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public sealed class WaitForSecondsRealtime
    {
        public WaitForSecondsRealtime(float _fTime)
        {
            waitTime = _fTime;
        }

        public float waitTime { get; }
    }

    public static class Debug
    {
        public static void Log(object _message)
        {
            System.Console.WriteLine(_message);
        }

        public static void Log(object _message, Object _context)
        {
            // The context object is ignored in this stub; in Unity it picks out the object in the
            // editor when the log entry is selected.
            System.Console.WriteLine(_message);
        }

        public static void LogWarning(object _message, Object _context)
        {
            System.Console.WriteLine("Warning: " + _message);
        }

        public static void LogError(object _message)
        {
            System.Console.WriteLine("Error: " + _message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Always true in this stub; in Unity it is false while the player window does not have
        /// focus.
        /// </summary>
        public static bool isFocused
        {
            get { return true; }
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute
    {
    }

    public sealed class CreateAssetMenuAttribute : System.Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public sealed class MinAttribute : System.Attribute
    {
        public MinAttribute(float _fMin)
        {
        }
    }

    public sealed class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float _fMin, float _fMax)
        {
        }
    }

    public sealed class TooltipAttribute : System.Attribute
    {
        public TooltipAttribute(string _strTooltip)
        {
        }
    }

    public sealed class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string _strHeader)
        {
        }
    }

    public sealed class RequireComponent : System.Attribute
    {
        public RequireComponent(System.Type _type)
        {
        }
    }

    public sealed class DisallowMultipleComponent : System.Attribute
    {
    }
}
