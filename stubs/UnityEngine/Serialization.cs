// Stand-in for the Unity engine: the serializer's defaults, so serialized strings, arrays, lists and plain serializable classes are never null, as in a loaded scene or asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Serialization
    {
        private static readonly HashSet<Type> s_engineBases = new HashSet<Type>
        {
            typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject)
        };

        /// <summary>The fields the engine serializes: public or marked SerializeField, not static, readonly, NonSerialized or delegates.</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && !s_engineBases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly;
                    if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        public static bool IsSerializableClass(Type type)
        {
            string ns = type.Namespace ?? "";
            return type.IsSerializable && !type.IsPrimitive && !type.IsEnum && !typeof(Object).IsAssignableFrom(type) && ns != "UnityEngine" && !ns.StartsWith("System");
        }

        /// <summary>Gives each null serialized string, array, list and serializable class field of the target its empty value.</summary>
        public static void FillDefaults(object target)
        {
            FillDefaults(target, 0);
        }

        private static void FillDefaults(object target, int depth)
        {
            // Nesting stops after depth 7, eight levels counting the target, while Unity's
            // serializer goes to ten levels of nested classes.
            if (target == null || depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type type = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = EmptyValue(type);
                    if (value == null)
                    {
                        continue;
                    }
                    f.SetValue(target, value);
                }
                if (value is IList list && !(value is string))
                {
                    foreach (object item in list)
                    {
                        if (item != null && IsSerializableClass(item.GetType()) && !item.GetType().IsValueType)
                        {
                            FillDefaults(item, depth + 1);
                        }
                    }
                }
                else if (IsSerializableClass(type) && !type.IsValueType)
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        private static object EmptyValue(Type type)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (IsSerializableClass(type) && !type.IsAbstract && !type.IsValueType && !type.IsGenericTypeDefinition)
            {
                return NewInstance(type);
            }
            return null;
        }

        /// <summary>A new instance as the serializer makes one: through the parameterless constructor, or without a constructor when there is none.</summary>
        public static object NewInstance(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
