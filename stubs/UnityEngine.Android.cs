// Stand-in for Unity's Android bridge: AndroidJavaClass / AndroidJavaObject dispatch by the Java class's
// full name to a C# stand-in class of that full name (constructors, Call, CallStatic, GetStatic).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type type;
        internal readonly object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = FindType(className);
            object[] values = Unwrap(args);
            ConstructorInfo ctor = type.GetConstructors().First(c => Fits(c.GetParameters(), values));
            instance = ctor.Invoke(Convert(ctor.GetParameters(), values));
        }

        internal AndroidJavaObject(Type type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        static Type FindType(string className)
        {
            Type t = typeof(AndroidJavaObject).Assembly.GetType(className);
            if (t == null)
            {
                // Throws a plain Exception carrying the Java error name; Unity throws
                // AndroidJavaException here.
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            }
            return t;
        }

        public void Call(string methodName, params object[] args) { Dispatch(methodName, false, args); }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(Dispatch(methodName, false, args)); }
        public void CallStatic(string methodName, params object[] args) { Dispatch(methodName, true, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Dispatch(methodName, true, args)); }
        public T GetStatic<T>(string fieldName) { return Result<T>(Member(fieldName, true)); }
        public T Get<T>(string fieldName) { return Result<T>(Member(fieldName, false)); }
        /// <summary>
        /// Frees nothing; in Unity, Dispose releases the Java object reference.
        /// </summary>
        public void Dispose() { }

        object Dispatch(string methodName, bool isStatic, object[] args)
        {
            object[] values = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            // Takes the first public C# method whose name and argument count fit the unwrapped
            // values, instead of resolving a Java signature from the argument types as Unity does.
            MethodInfo m = type.GetMethods(flags).FirstOrDefault(x => x.Name == methodName && Fits(x.GetParameters(), values));
            if (m == null)
            {
                throw new Exception("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
            }
            return m.Invoke(isStatic ? null : instance, Convert(m.GetParameters(), values));
        }

        object Member(string name, bool isStatic)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            FieldInfo f = type.GetField(name, flags);
            if (f != null)
            {
                return f.GetValue(isStatic ? null : instance);
            }
            return type.GetProperty(name, flags).GetValue(isStatic ? null : instance);
        }

        static object[] Unwrap(object[] args)
        {
            return (args ?? new object[0]).Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray();
        }

        static bool Fits(ParameterInfo[] ps, object[] values)
        {
            if (ps.Length != values.Length)
            {
                return false;
            }
            for (int i = 0; i < ps.Length; i++)
            {
                Type p = ps[i].ParameterType;
                object v = values[i];
                if (v != null && !p.IsInstanceOfType(v) && !(p.IsPrimitive && v is IConvertible))
                {
                    return false;
                }
            }
            return true;
        }

        static object[] Convert(ParameterInfo[] ps, object[] values)
        {
            return values.Select((v, i) => v != null && ps[i].ParameterType.IsPrimitive && !ps[i].ParameterType.IsInstanceOfType(v)
                ? System.Convert.ChangeType(v, ps[i].ParameterType) : v).ToArray();
        }

        static T Result<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(value.GetType(), value);
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)value.ToString();
            }
            return (T)System.Convert.ChangeType(value, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null) { }

        static Type FindClass(string className)
        {
            Type t = typeof(AndroidJavaClass).Assembly.GetType(className);
            if (t == null)
            {
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            }
            return t;
        }
    }
}
