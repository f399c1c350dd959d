// Stand-in for the Unity engine: AndroidJavaClass and AndroidJavaObject call the stand-ins of the Java classes (in stubs/Platform, under the Java class's own package and name) by method name.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// A Java object: here, a stand-in object whose public methods carry the Java method names.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly object m_target;

        internal AndroidJavaObject(object target)
        {
            m_target = target;
        }

        /// <summary>
        /// The stand-in class for a Java class name such as "java/util/Locale" or
        /// "se.meldenix.androidplugin.StoragePathResolver".
        /// </summary>
        protected static Type FindJavaClass(string className)
        {
            Type type = typeof(AndroidJavaObject).Assembly.GetType(className.Replace('/', '.'));
            if (type == null)
            {
                throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
            }
            return type;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Convert<T>(Invoke(m_target.GetType(), m_target, methodName, args));
        }

        /// <summary>Releases nothing: no Java reference is held here, but callers' using blocks need it.</summary>
        public void Dispose()
        {
        }

        protected static object Invoke(Type type, object target, string methodName, object[] args)
        {
            args = args ?? new object[0];
            BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new InvalidOperationException("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName + " with " + args.Length + " argument(s)");
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>A Java object handed back is wrapped as an AndroidJavaObject; other values are returned as they are.</summary>
        protected static T Convert<T>(object result)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && result != null && !(result is AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(result);
            }
            return result == null ? default(T) : (T)result;
        }
    }

    /// <summary>
    /// A Java class, for its static methods.
    /// </summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly Type m_class;

        public AndroidJavaClass(string className) : base(null)
        {
            m_class = FindJavaClass(className);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Convert<T>(Invoke(m_class, null, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(m_class, null, methodName, args);
        }
    }
}
