// Stand-in for Unity's events (UnityEngine.Events), as a button's On Click holds them: the calls
// the inspector or a prefab file holds (a public method of an object or one of its components, by
// name, with a fixed argument), copied with the object, then the listeners added by code.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call held with the object: the argument is a number, a bool or a text, or an object.</summary>
    [System.Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string method;
        public string argument;
        public Object objectArgument;

        internal void Invoke()
        {
            foreach (object holder in new object[] { target }.Concat(target.components))
            {
                MethodInfo m = holder.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                if (m == null) continue;
                m.Invoke(holder, m.GetParameters().Select(p => Argument(p.ParameterType)).ToArray());
                return;
            }
        }

        object Argument(System.Type type)
        {
            if (type == typeof(string)) return argument;
            if (type.IsPrimitive) return System.Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
            return objectArgument is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : objectArgument;
        }
    }

    [System.Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> calls = new List<PersistentCall>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (PersistentCall call in calls) call.Invoke();
            foreach (UnityAction listener in listeners.ToList()) listener();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToList()) listener(arg0);
        }
    }
}
