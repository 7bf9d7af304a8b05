// Stand-in for Unity's Android bridge (AndroidJavaClass / AndroidJavaObject), not a device: each
// call is printed with its class, method and arguments, and answers a bridge object or the type's
// default. Nothing runs on a phone.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public void Call(string methodName, params object[] args) { Answer<object>(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }

        protected T Answer<T>(string member, object[] args)
        {
            Debug.Log("Android: " + className + "." + member + "(" + string.Join(", ", args.Select(a => a?.ToString())) + ")");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className) : default;
        }

        public override string ToString() { return className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, new object[0]); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
    }
}
