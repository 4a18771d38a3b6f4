// Stand-in for UnityEngine's Java bridge (AndroidJavaClass/AndroidJavaObject): a Java class name resolves to a
// C# type of the same full name (searched in the loaded assemblies) or to one of the few Java classes emulated
// below (java.util.Locale answered from the .NET current culture, Unity's player activity);
// calls go by method name and argument count through reflection.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message)
            : base(message)
        {
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal object _target;
        internal Type _type;

        internal AndroidJavaObject(object target)
        {
            _target = target;
            _type = target.GetType();
        }

        protected AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            JavaBridge.Invoke(_type, _target, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return JavaBridge.Wrap<T>(JavaBridge.Invoke(_type, _target, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            JavaBridge.Invoke(_type, null, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return JavaBridge.Wrap<T>(JavaBridge.Invoke(_type, null, methodName, args));
        }

        public T GetStatic<T>(string fieldName)
        {
            return JavaBridge.Wrap<T>(JavaBridge.GetMember(_type, null, fieldName));
        }

        /// <summary>
        /// Does nothing here, whereas Unity's Dispose releases the Java reference that the object
        /// holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            _type = JavaBridge.Resolve(className);
        }
    }

    internal static class JavaBridge
    {
        internal static Type Resolve(string className)
        {
            string name = (className ?? "").Replace('/', '.');
            switch (name)
            {
                case "java.util.Locale":
                    return typeof(JavaLocale);
                case "com.unity3d.player.UnityPlayer":
                    return typeof(JavaUnityPlayer);
            }
            Type t = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name, false))
                .FirstOrDefault(x => x != null);
            return t ?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
        }

        internal static object[] Unwrap(object[] args)
        {
            return (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j._target : a).ToArray();
        }

        internal static object[] Convert(object[] args, ParameterInfo[] ps)
        {
            var r = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type pt = ps[i].ParameterType;
                r[i] = args[i] == null || pt.IsInstanceOfType(args[i]) ? args[i] : System.Convert.ChangeType(args[i], pt, CultureInfo.InvariantCulture);
            }
            return r;
        }

        internal static object Invoke(Type type, object target, string method, object[] args)
        {
            object[] a = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            // This picks the first public method with that name and argument count, or else one
            // that takes a single object[]. Unity instead matches a JNI signature built from the
            // argument types, so overloads with equal counts can bind differently here.
            MethodInfo m = type.GetMethods(flags).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == a.Length)
                ?? type.GetMethods(flags).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(object[]));
            if (m == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + method + "' in class " + type.FullName);
            }
            try
            {
                object[] callArgs = m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(object[]) && !(a.Length == 1 && a[0] is object[])
                    ? new object[] { a }
                    : Convert(a, m.GetParameters());
                return m.Invoke(target, callArgs);
            }
            catch (TargetInvocationException e)
            {
                throw new AndroidJavaException(e.InnerException?.GetType().Name + ": " + e.InnerException?.Message);
            }
        }

        internal static object GetMember(Type type, object target, string name)
        {
            BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            FieldInfo f = type.GetField(name, flags);
            if (f != null)
            {
                return f.GetValue(target);
            }
            PropertyInfo p = type.GetProperty(name, flags);
            if (p != null)
            {
                return p.GetValue(target);
            }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no field with name='" + name + "' in class " + type.FullName);
        }

        internal static T Wrap<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(value);
            }
            if (value is T t)
            {
                return t;
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)value.ToString();
            }
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    // java.util.Locale answered from the .NET current culture.
    internal sealed class JavaLocale
    {
        readonly CultureInfo _culture;

        JavaLocale(CultureInfo culture)
        {
            _culture = culture;
        }

        public static JavaLocale getDefault()
        {
            return new JavaLocale(CultureInfo.CurrentCulture);
        }

        public string getLanguage()
        {
            return _culture.Equals(CultureInfo.InvariantCulture) ? "en" : _culture.TwoLetterISOLanguageName;
        }

        public string getCountry()
        {
            if (_culture.IsNeutralCulture || _culture.Equals(CultureInfo.InvariantCulture))
            {
                return "";
            }
            try
            {
                return new RegionInfo(_culture.Name).TwoLetterISORegionName;
            }
            catch (ArgumentException)
            {
                return "";
            }
        }

        public string toString()
        {
            string country = getCountry();
            return country.Length == 0 ? getLanguage() : getLanguage() + "_" + country;
        }

        public override string ToString()
        {
            return toString();
        }
    }

    // Unity's player class and its activity: no other apps are installed, so no launch intent is found.
    internal sealed class JavaUnityPlayer
    {
        public static readonly JavaActivity currentActivity = new JavaActivity();

        internal sealed class JavaActivity
        {
            public readonly JavaActivity mUnityPlayer;
            public readonly JavaPackageManager packageManager = new JavaPackageManager();

            public JavaActivity()
                : this(true)
            {
            }

            JavaActivity(bool withPlayer)
            {
                mUnityPlayer = withPlayer ? new JavaActivity(false) : null;
            }

            public JavaPackageManager getPackageManager() => packageManager;

            public void startActivity(object intent)
            {
                // This only logs the intent, whereas on Android startActivity launches the
                // activity.
                Debug.Log("startActivity: " + intent);
            }
        }

        internal sealed class JavaPackageManager
        {
            public object getLaunchIntentForPackage(string packageName)
            {
                return null;
            }
        }
    }

}
