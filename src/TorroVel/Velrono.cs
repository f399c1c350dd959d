using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TorroVel
{
    /// <summary>
    /// The JSON conventions of the Velrono server API, shared by the request queue (bodies and answers) and
    /// the storage, so stored data is read exactly as the server's answers are.
    /// </summary>
    public static class Velrono
    {
        /// <summary>
        /// Types the API has replaced: a value asked for as the key type is read as the value type (see
        /// TypeTransitionConverter). None of the types this client reads has been replaced, so the table
        /// is empty and every value is read as the type asked for.
        /// </summary>
        private static readonly Dictionary<Type, Type> s_typeTransitions = new Dictionary<Type, Type>();

        /// <summary>
        /// Null members are left out of what is written. Reading accepts a lone value where a list is
        /// expected (SingleOrArrayConverterGlobal) and applies the type transitions.
        /// </summary>
        public static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new TypeTransitionConverter(), new SingleOrArrayConverterGlobal() }
        };

        public static bool HasTypeTransition(Type type)
        {
            return s_typeTransitions.ContainsKey(type);
        }

        public static Type TypeTransition(Type type)
        {
            return s_typeTransitions[type];
        }
    }
}
