// Stand-in for the Unity engine: AndroidJavaObject / AndroidJavaClass forwarding to EngineHost.Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        // Java class name this object stands for.
        public string className { get; }

        public void Call(string methodName, params object[] args) => Bridge(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Convert<T>(Bridge(methodName, args));
        public void CallStatic(string methodName, params object[] args) => Bridge(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Convert<T>(Bridge(methodName, args));
        public T GetStatic<T>(string fieldName) => Convert<T>(Bridge(fieldName, new object[0]));
        public T Get<T>(string fieldName) => Convert<T>(Bridge(fieldName, new object[0]));
        public void Dispose() { }

        object Bridge(string member, object[] args)
        {
            if (EngineHost.Android == null)
            {
                EngineHost.Log("AndroidJavaObject " + className + "." + member + ": no Android bridge");
                return null;
            }
            return EngineHost.Android(className, member, args ?? new object[0]);
        }

        T Convert<T>(object result)
        {
            if (result is T t) return t;
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)(typeof(T) == typeof(AndroidJavaClass) ? new AndroidJavaClass(result as string ?? className) : new AndroidJavaObject(result as string ?? className));
            if (result == null) return default;
            try { return (T)System.Convert.ChangeType(result, typeof(T), System.Globalization.CultureInfo.InvariantCulture); }
            catch (Exception) { EngineHost.Log("AndroidJavaObject " + className + ": cannot convert " + result + " to " + typeof(T).Name); return default; }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
