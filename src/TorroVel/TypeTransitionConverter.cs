using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVel
{
    /// <summary>
    /// Converter to handle transitioning between types during the API change.
    /// </summary>
    public class TypeTransitionConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only types that have an entry in Velrono's transition table are handled here.
            return Velrono.HasTypeTransition(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            //load the JSON and create a second reader of the type in the transition map to convert and return
            JToken token = JToken.Load(reader);
            using (var subReader = new JTokenReader(token))
            {
                // The buffered token is read again as the mapped type, so the returned object is
                // of that type, not objectType.
                return serializer.Deserialize(subReader, Velrono.TypeTransition(objectType));
            }
        }

        public override bool CanWrite
        {
            // With CanWrite false, WriteJson is never used.
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
