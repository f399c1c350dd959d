/*
 * Json.NET converter that reads a JSON value into a List<T> whether the payload holds an array or
 * a single element. It only reads: CanWrite is false, so the serializer writes the list itself and
 * WriteJson is not used.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TorroVel
{
    /// <summary>
    /// https://goo.gl/tcG27d
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SingleOrArrayConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<T>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            // A JSON null gives a null list, not an empty one.
            if (token.Type == JTokenType.Null)
                return null;
            if (token.Type == JTokenType.Array)
                return token.ToObject<List<T>>();
            // A lone value such as "x" becomes the one-element list ["x"].
            return new List<T> { token.ToObject<T>() };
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

    /// <summary>
    /// SingleOrArrayConverter subclass to set the generic type as a string.
    /// </summary>
    public class StringSingleOrArrayConverter : SingleOrArrayConverter<String>
    {

    }
}
