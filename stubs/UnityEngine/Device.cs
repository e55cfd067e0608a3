// Engine stand-in (Unity is not rebuilt): AndroidJavaObject/AndroidJavaClass stand for the device on this machine.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public partial class AndroidJavaObject : IDisposable
    {

        public AndroidJavaObject(string className, params object[] args)
        {
            Debug.Log("[device] new " + className + "(" + string.Join(", ", args) + ")");
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Run<ReturnType>(methodName, args);
        public void Call(string methodName, params object[] args) => Run<object>(methodName, args);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Run<ReturnType>(methodName, args);
        public void CallStatic(string methodName, params object[] args) => Run<object>(methodName, args);
        public void Dispose() { }

        // What each device call does on this machine.
        static T Run<T>(string method, object[] args)
        {
            Debug.Log("[device] " + method + "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : a)) + ")");
            object result = null;
            if (method == "getUniversalID") result = DeviceId();
            else if (method.Contains("Clipboard") && args.Length > 0)
            {
                Engine.Clipboard = args[0] as string;
                result = true;
            }
            // Store and market calls answer false: no app store on this machine.
            return result is T t ? t : default(T);
        }

        // A stable id made once and kept under persistentDataPath.
        static string DeviceId()
        {
            string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
            lock (typeof(AndroidJavaObject))
            {
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
