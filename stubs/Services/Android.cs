// Stand-in for Android's Java bridge (AndroidJavaClass, AndroidJavaObject): there is no device,
// so every call is recorded in `calls` as text; a static string field reads as "Class.FIELD" and a
// call that returns an object returns a new stand-in named after the call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static readonly List<string> calls = new List<string>();
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            calls.Add("new " + Describe(className, args));
        }
        protected AndroidJavaObject(string className, bool record) { this.className = className; }

        public void Call(string methodName, params object[] args) => calls.Add(Describe(className + "." + methodName, args));
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Result<T>(className + "." + methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { Call(methodName, args); return Result<T>(className + "." + methodName); }
        public T GetStatic<T>(string fieldName) => Result<T>(className + "." + fieldName);

        static T Result<T>(string name) => (T)(typeof(T) == typeof(string) ? name : (object)new AndroidJavaObject(name, false));
        static string Describe(string name, object[] args) => name + "(" + string.Join(", ", args.Select(a => a?.ToString())) + ")";
        public override string ToString() => className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false) { }
    }
}
