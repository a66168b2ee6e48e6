// Stand-in for UnityEngine (not Unity's code): AndroidJavaClass/AndroidJavaObject. There is no Java here: every
// construction and call is recorded in EngineHost.AndroidCalls, e.g. "com.x.Cls.instance.register(key, local)".
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string _path;

        public AndroidJavaObject(string className, params object[] args)
        {
            _path = className;
            Record("new " + className, args);
        }

        internal AndroidJavaObject(string path, bool record)
        {
            _path = path;
        }

        // No Java reference is held here, so there is nothing to release.
        public void Dispose()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            Record(_path + "." + methodName, args);
        }

        internal static void Record(string call, object[] args)
        {
            EngineHost.AndroidCalls.Add(call + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], Show)) + ")");
        }

        private static string Show(object arg)
        {
            var java = arg as AndroidJavaObject;
            if (java != null)
            {
                return java._path;
            }
            return arg is bool b ? (b ? "true" : "false") : Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false)
        {
        }

        // Static fields of object type read as an object named after the field.
        public T GetStatic<T>(string fieldName)
        {
            // Only object types work here: a T such as int or string throws InvalidCastException,
            // where Unity reads the field's value.
            return (T)(object)new AndroidJavaObject(_path + "." + fieldName, false);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Record(_path + "." + methodName, args);
        }
    }
}
