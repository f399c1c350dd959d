// Stand-in for the Parse SDK: ParseObject keeps its fields in a dictionary and saves and fetches them through the local store under GAME_DATA_DIR.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Parse.Internal;

namespace Parse
{
    public class ParseObject
    {
        private static readonly Dictionary<string, Type> s_subclasses = new Dictionary<string, Type> { { "_User", typeof(ParseUser) } };
        private static readonly ConcurrentDictionary<Type, Dictionary<string, string>> s_fieldNames = new ConcurrentDictionary<Type, Dictionary<string, string>>();

        private readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();

        public ParseObject()
        {
            ClassName = ClassNameOf(GetType());
        }

        internal string ClassName { get; private set; }

        public string ObjectId { get; set; }

        /// <summary>
        /// When the store last saved this object; null until it is saved or fetched.
        /// </summary>
        public DateTime? UpdatedAt { get; internal set; }

        public ParseACL ACL { get; set; }

        /// <summary>
        /// Sets a field. Numbers are kept as long or double and collections as List&lt;object&gt;
        /// and Dictionary&lt;string, object&gt;, the way the store hands them back.
        /// </summary>
        public object this[string key]
        {
            set
            {
                lock (m_fields)
                {
                    m_fields[key] = Normalise(value);
                }
            }
        }

        public bool ContainsKey(string key)
        {
            lock (m_fields)
            {
                return m_fields.ContainsKey(key);
            }
        }

        public T Get<T>(string key)
        {
            object value;
            lock (m_fields)
            {
                if (!m_fields.TryGetValue(key, out value))
                {
                    throw new KeyNotFoundException("[Parse] " + ClassName + " has no field '" + key + "'.");
                }
            }
            return (T)ConvertTo(value, typeof(T));
        }

        /// <summary>
        /// False when the field is missing or its value does not convert to T.
        /// </summary>
        public bool TryGetValue<T>(string key, out T result)
        {
            result = default(T);
            object value;
            lock (m_fields)
            {
                if (!m_fields.TryGetValue(key, out value))
                {
                    return false;
                }
            }
            try
            {
                result = (T)ConvertTo(value, typeof(T));
                return true;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        public Task SaveAsync()
        {
            try
            {
                // The local store is written on the calling thread before this returns, so the
                // task is already complete or faulted, unlike the Parse SDK, whose save goes over
                // the network and completes later.
                ParseStore.Save(this);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        /// <summary>
        /// Saves each object in turn; the task faults with the first failure.
        /// </summary>
        public static Task SaveAllAsync<T>(IEnumerable<T> objects) where T : ParseObject
        {
            try
            {
                foreach (T parseObject in objects)
                {
                    ParseStore.Save(parseObject);
                }
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        /// <summary>
        /// Objects of T's class name are then created as T when read from the store.
        /// </summary>
        public static void RegisterSubclass<T>() where T : ParseObject, new()
        {
            lock (s_subclasses)
            {
                s_subclasses[ClassNameOf(typeof(T))] = typeof(T);
            }
        }

        /// <summary>
        /// Reads the field that the calling property names through [ParseFieldName] (or the
        /// property's own name); default(T) when it is not set.
        /// </summary>
        protected T GetProperty<T>([CallerMemberName] string propertyName = null)
        {
            T result;
            TryGetValue(FieldNameOf(propertyName), out result);
            return result;
        }

        protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
        {
            this[FieldNameOf(propertyName)] = value;
        }

        internal Dictionary<string, object> CopyFields()
        {
            lock (m_fields)
            {
                return new Dictionary<string, object>(m_fields);
            }
        }

        internal void ReplaceFields(Dictionary<string, object> fields)
        {
            lock (m_fields)
            {
                m_fields.Clear();
                foreach (KeyValuePair<string, object> field in fields)
                {
                    m_fields[field.Key] = field.Value;
                }
            }
        }

        internal static string ClassNameOf(Type type)
        {
            ParseClassNameAttribute attribute = type.GetCustomAttribute<ParseClassNameAttribute>();
            return attribute != null ? attribute.ClassName : type.Name;
        }

        /// <summary>
        /// An object of the class's registered subclass holding only its id. A subclass that was
        /// not registered is found among the loaded types by its [ParseClassName].
        /// </summary>
        internal static ParseObject CreateWithoutData(string className, string objectId)
        {
            Type type;
            lock (s_subclasses)
            {
                if (!s_subclasses.TryGetValue(className, out type))
                {
                    // A class that was never registered is looked up by [ParseClassName] among the
                    // loaded types, and whatever is found is cached, plain ParseObject included.
                    // The Parse SDK instead creates a plain ParseObject for any class that was not
                    // registered.
                    type = FindSubclass(className);
                    s_subclasses[className] = type;
                }
            }
            ParseObject created = (ParseObject)Activator.CreateInstance(type, true);
            created.ClassName = className;
            created.ObjectId = objectId;
            return created;
        }

        private static Type FindSubclass(string className)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && typeof(ParseObject).IsAssignableFrom(type) && !type.IsAbstract
                        && type.GetCustomAttribute<ParseClassNameAttribute>() != null && ClassNameOf(type) == className)
                    {
                        return type;
                    }
                }
            }
            return typeof(ParseObject);
        }

        private string FieldNameOf(string propertyName)
        {
            Dictionary<string, string> names = s_fieldNames.GetOrAdd(GetType(), type =>
            {
                Dictionary<string, string> found = new Dictionary<string, string>();
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParseFieldNameAttribute attribute = property.GetCustomAttribute<ParseFieldNameAttribute>();
                    if (attribute != null)
                    {
                        found[property.Name] = attribute.FieldName;
                    }
                }
                return found;
            });
            string fieldName;
            return names.TryGetValue(propertyName, out fieldName) ? fieldName : propertyName;
        }

        private static object Normalise(object value)
        {
            if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint || value is ulong)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            if (value is float || value is decimal)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            if (value is string || value is List<object> || value is Dictionary<string, object>)
            {
                return value;
            }
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                Dictionary<string, object> normalised = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in dictionary)
                {
                    normalised[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Normalise(entry.Value);
                }
                return normalised;
            }
            IEnumerable items = value as IEnumerable;
            if (items != null)
            {
                List<object> normalised = new List<object>();
                foreach (object item in items)
                {
                    normalised.Add(Normalise(item));
                }
                return normalised;
            }
            return value;
        }

        /// <summary>
        /// Converts a stored value to the type asked for: numbers between numeric types, lists and
        /// dictionaries element by element, null to the type's default.
        /// </summary>
        private static object ConvertTo(object value, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (underlying != null)
            {
                return ConvertTo(value, underlying);
            }
            if (type == typeof(DateTime) && value is string)
            {
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if ((type.IsPrimitive || type == typeof(decimal) || type == typeof(string)) && value is IConvertible)
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            if (type.IsGenericType)
            {
                Type[] arguments = type.GetGenericArguments();
                if (arguments.Length == 1 && value is IList)
                {
                    Type listType = typeof(List<>).MakeGenericType(arguments[0]);
                    if (type.IsAssignableFrom(listType))
                    {
                        IList list = (IList)Activator.CreateInstance(listType);
                        foreach (object item in (IList)value)
                        {
                            list.Add(ConvertTo(item, arguments[0]));
                        }
                        return list;
                    }
                }
                if (arguments.Length == 2 && arguments[0] == typeof(string) && value is IDictionary)
                {
                    Type dictionaryType = typeof(Dictionary<,>).MakeGenericType(arguments);
                    if (type.IsAssignableFrom(dictionaryType))
                    {
                        IDictionary dictionary = (IDictionary)Activator.CreateInstance(dictionaryType);
                        foreach (DictionaryEntry entry in (IDictionary)value)
                        {
                            dictionary[entry.Key] = ConvertTo(entry.Value, arguments[1]);
                        }
                        return dictionary;
                    }
                }
            }
            throw new InvalidCastException("[Parse] Cannot convert " + value.GetType().Name + " to " + type.Name + ".");
        }
    }
}
