// Stand-in for Unity's Android Java bridge, for running the game without Android: a plain record of the intent that is built and the activities started.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static readonly List<AndroidJavaObject> StartedActivities = new List<AndroidJavaObject>();

        private static readonly Dictionary<string, string> staticStrings = new Dictionary<string, string>
        {
            { "android.content.Intent.ACTION_SEND", "android.intent.action.SEND" },
            { "android.content.Intent.EXTRA_STREAM", "android.intent.extra.STREAM" },
            { "android.content.Intent.EXTRA_SUBJECT", "android.intent.extra.SUBJECT" },
            { "android.content.Intent.EXTRA_TEXT", "android.intent.extra.TEXT" }
        };

        private string text;

        /// <summary>
        /// The arguments are ignored and no Java object is created, while Unity passes them to the
        /// Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
            Extras = new Dictionary<string, object>();
        }

        public string ClassName { get; private set; }

        public string Action { get; private set; }

        public string Type { get; private set; }

        public Dictionary<string, object> Extras { get; private set; }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        /// <summary>
        /// Returns this object when it is of type T and default(T) otherwise. It does not return
        /// the Java method's result, as Unity does.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (this is T)
            {
                return (T)(object)this;
            }
            return default(T);
        }

        /// <summary>
        /// Only the four Intent string constants and UnityPlayer.currentActivity are known here.
        /// Any other field gives default(T), where Unity reads the real Java field.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            object value = null;
            string constant;
            if (staticStrings.TryGetValue(ClassName + "." + fieldName, out constant))
            {
                value = constant;
            }
            else if (ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                value = new AndroidJavaObject("android.app.Activity");
            }
            if (value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        /// <summary>
        /// Only Uri.parse with one argument yields a value. Every other static call returns
        /// default(T), where Unity makes the Java call.
        /// </summary>
        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            object value = null;
            if (ClassName == "android.net.Uri" && methodName == "parse" && args != null && args.Length == 1)
            {
                AndroidJavaObject uri = new AndroidJavaObject("android.net.Uri");
                uri.text = args[0] as string;
                value = uri;
            }
            if (value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        public override string ToString()
        {
            return text ?? ClassName;
        }

        private void Record(string methodName, object[] args)
        {
            if (args == null)
            {
                args = new object[0];
            }
            if (ClassName == "android.content.Intent")
            {
                if (methodName == "setAction" && args.Length == 1)
                {
                    Action = args[0] as string;
                }
                else if (methodName == "setType" && args.Length == 1)
                {
                    Type = args[0] as string;
                }
                else if (methodName == "putExtra" && args.Length == 2 && args[0] is string)
                {
                    Extras[(string)args[0]] = args[1];
                }
            }
            else if (ClassName == "android.app.Activity" && methodName == "startActivity" && args.Length == 1)
            {
                AndroidJavaObject intent = args[0] as AndroidJavaObject;
                if (intent != null)
                {
                    StartedActivities.Add(intent);
                }
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
