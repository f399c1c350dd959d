/*
 * Json.NET converter that reads any List<> type from either a JSON array or a single value,
 * finding the element type at run time through reflection. An array is populated into a new list,
 * while a single value is deserialized as the element type and added through a cached Add method.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace TorroVel
{
    /// <summary>
    /// https://goo.gl/tcG27d
    /// </summary>
    public class SingleOrArrayConverterGlobal : JsonConverter
    {
        private readonly Type listType;
        private readonly Dictionary<Type, MethodInfo> methodCache = new Dictionary<Type, MethodInfo>();

        public SingleOrArrayConverterGlobal()
        {
            listType = typeof(List<>);
        }

        public override bool CanConvert(Type objectType)
        {
            // Arrays and non-generic types fail IsGenericType; List<T> passes because its
            // definition is List<>.
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition().IsAssignableFrom(listType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Type genericArgType = objectType.GetGenericArguments()[0];
            // The result is built from the first type argument, so objectType List<int> produces a
            // new List<int>.
            Type genericListType = listType.MakeGenericType(genericArgType);
            object list = Activator.CreateInstance(genericListType);
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Array)
            {
                using (var subReader = new JTokenReader(token))
                {
                    // Populate fills the already created list instead of making a new one.
                    serializer.Populate(subReader, list);
                    return list;
                }
            }

            //token.Type != JTokenType.Array:
            using (var subReader = new JTokenReader(token))
            {
                MethodInfo addMethod;
                // Add is looked up once per element type and kept in this converter instance's
                // cache.
                if (!methodCache.TryGetValue(genericArgType, out addMethod))
                {
                    addMethod = genericListType.GetMethod("Add");
                    methodCache[genericArgType] = addMethod;
                }
                // A single value, for example 5 read for List<int>, is deserialized as int and
                // added, giving [5].
                addMethod.Invoke(list, new object[] { serializer.Deserialize(subReader, genericArgType) });
                return list;
            }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
