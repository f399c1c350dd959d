// Stand-in for the Parse SDK's server: keeps each class's objects in GAME_DATA_DIR/parse/<ClassName>.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse.Internal
{
    /// <summary>
    /// Each class file maps object ids to records: the fields, plus "createdAt", "updatedAt" and
    /// "ACL". Dates are written as {"__type": "Date", "iso": ...} and objects held in fields as
    /// {"__type": "Pointer", "className": ..., "objectId": ...}.
    /// </summary>
    internal static class ParseStore
    {
        private const string IdCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private const string CreatedAtKey = "createdAt";
        private const string UpdatedAtKey = "updatedAt";
        private const string AclKey = "ACL";

        private static readonly object s_lock = new object();

        internal static string Folder
        {
            get
            {
                string dataDirectory = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(dataDirectory) ? "userdata" : dataDirectory, "parse"));
            }
        }

        /// <summary>
        /// Writes the object's fields over its stored record, first giving it an id if it has
        /// none and saving any object it holds that has never been saved.
        /// </summary>
        internal static void Save(ParseObject parseObject)
        {
            lock (s_lock)
            {
                Save(parseObject, new HashSet<ParseObject>());
            }
        }

        /// <summary>
        /// Replaces the object's fields with its stored record. Objects it already holds stay the
        /// same instances; other objects its fields point to come back holding only their ids.
        /// </summary>
        internal static void Fetch(ParseObject parseObject)
        {
            lock (s_lock)
            {
                if (string.IsNullOrEmpty(parseObject.ObjectId))
                {
                    throw new InvalidOperationException("[Parse] Cannot fetch a " + parseObject.ClassName + " that has never been saved.");
                }
                JObject record = ReadClass(parseObject.ClassName)[parseObject.ObjectId] as JObject;
                if (record == null)
                {
                    throw new KeyNotFoundException("[Parse] No " + parseObject.ClassName + " with id " + parseObject.ObjectId + ".");
                }
                Dictionary<string, ParseObject> known = new Dictionary<string, ParseObject>();
                known[KeyOf(parseObject)] = parseObject;
                foreach (object value in parseObject.CopyFields().Values)
                {
                    ParseObject held = value as ParseObject;
                    if (held != null && !string.IsNullOrEmpty(held.ObjectId))
                    {
                        known[KeyOf(held)] = held;
                    }
                }
                Fill(parseObject, record, known, new HashSet<string>());
            }
        }

        /// <summary>
        /// The stored objects of a class whose fields equal the given values ("objectId" matches
        /// the id); the fields named in includes come back with their objects' data.
        /// </summary>
        internal static List<ParseObject> Find(string className, List<KeyValuePair<string, object>> equalTo, HashSet<string> includes)
        {
            lock (s_lock)
            {
                // Every matching record comes back, with no cap on their number, where a Parse
                // server query returns at most 100 results unless a limit is set.
                List<ParseObject> found = new List<ParseObject>();
                foreach (JProperty entry in ReadClass(className).Properties())
                {
                    JObject record = (JObject)entry.Value;
                    bool matches = true;
                    foreach (KeyValuePair<string, object> constraint in equalTo)
                    {
                        // A constraint matches only when the stored field equals the encoded value
                        // as a whole. A single value therefore never matches an array field that
                        // holds it, as it would on a Parse server.
                        matches &= constraint.Key == "objectId"
                            ? entry.Name == constraint.Value as string
                            : JToken.DeepEquals(record[constraint.Key], Encode(constraint.Value));
                    }
                    if (matches)
                    {
                        ParseObject parseObject = ParseObject.CreateWithoutData(className, entry.Name);
                        Dictionary<string, ParseObject> known = new Dictionary<string, ParseObject>();
                        known[KeyOf(parseObject)] = parseObject;
                        Fill(parseObject, record, known, includes);
                        found.Add(parseObject);
                    }
                }
                return found;
            }
        }

        /// <summary>
        /// The stored object of that class and id with its data, or null when there is none.
        /// </summary>
        internal static ParseObject Load(string className, string objectId)
        {
            lock (s_lock)
            {
                JObject record = ReadClass(className)[objectId] as JObject;
                if (record == null)
                {
                    return null;
                }
                ParseObject parseObject = ParseObject.CreateWithoutData(className, objectId);
                Dictionary<string, ParseObject> known = new Dictionary<string, ParseObject>();
                known[KeyOf(parseObject)] = parseObject;
                Fill(parseObject, record, known, new HashSet<string>());
                return parseObject;
            }
        }

        internal static string ReadText(string fileName)
        {
            string path = Path.Combine(Folder, fileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// Writes the file through a temporary one, so a stopped run never leaves half a file;
        /// null text deletes it.
        /// </summary>
        internal static void WriteText(string fileName, string text)
        {
            string path = Path.Combine(Folder, fileName);
            if (text == null)
            {
                File.Delete(path);
                return;
            }
            Directory.CreateDirectory(Folder);
            File.WriteAllText(path + ".tmp", text);
            File.Move(path + ".tmp", path, true);
        }

        private static void Save(ParseObject parseObject, HashSet<ParseObject> saving)
        {
            if (!saving.Add(parseObject))
            {
                return;
            }
            if (string.IsNullOrEmpty(parseObject.ObjectId))
            {
                parseObject.ObjectId = NewObjectId();
            }
            Dictionary<string, object> fields = parseObject.CopyFields();
            foreach (object value in fields.Values)
            {
                SaveUnsaved(value, saving);
            }

            JObject records = ReadClass(parseObject.ClassName);
            JObject record = records[parseObject.ObjectId] as JObject;
            string now = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            if (record == null)
            {
                record = new JObject();
                record[CreatedAtKey] = now;
                records[parseObject.ObjectId] = record;
            }
            foreach (KeyValuePair<string, object> field in fields)
            {
                record[field.Key] = Encode(field.Value);
            }
            if (parseObject.ACL != null)
            {
                record[AclKey] = parseObject.ACL.Encode();
            }
            record[UpdatedAtKey] = now;
            WriteText(parseObject.ClassName + ".json", records.ToString(Formatting.Indented));
            parseObject.UpdatedAt = ParseDate(now);
        }

        private static void SaveUnsaved(object value, HashSet<ParseObject> saving)
        {
            ParseObject held = value as ParseObject;
            if (held != null)
            {
                // Only a held object with no id yet is saved with its holder. One that already has
                // an id is written only as a pointer, even when its fields changed, where the
                // Parse SDK also saves the dirty objects an object holds.
                if (string.IsNullOrEmpty(held.ObjectId))
                {
                    Save(held, saving);
                }
                return;
            }
            IDictionary dictionary = value as IDictionary;
            IEnumerable items = dictionary != null ? dictionary.Values : value as IEnumerable;
            if (items != null && !(value is string))
            {
                foreach (object item in items)
                {
                    SaveUnsaved(item, saving);
                }
            }
        }

        private static void Fill(ParseObject parseObject, JObject record, Dictionary<string, ParseObject> known, HashSet<string> includes)
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            foreach (JProperty field in record.Properties())
            {
                if (field.Name != CreatedAtKey && field.Name != UpdatedAtKey && field.Name != AclKey)
                {
                    // Only a top-level field named exactly as an include gets its pointed-to
                    // object's data. A dotted path such as "a.b", which a Parse server follows,
                    // names no field here and brings nothing.
                    fields[field.Name] = Decode(field.Value, known, includes.Contains(field.Name));
                }
            }
            parseObject.ReplaceFields(fields);
            JObject acl = record[AclKey] as JObject;
            // The ACL is only kept and handed back: nothing in this store refuses a read or a
            // write because of it, where a Parse server enforces it.
            parseObject.ACL = acl != null ? ParseACL.Decode(acl) : null;
            parseObject.UpdatedAt = ParseDate((string)record[UpdatedAtKey]);
        }

        private static JToken Encode(object value)
        {
            ParseObject parseObject = value as ParseObject;
            if (parseObject != null)
            {
                JObject pointer = new JObject();
                pointer["__type"] = "Pointer";
                pointer["className"] = parseObject.ClassName;
                pointer["objectId"] = parseObject.ObjectId;
                return pointer;
            }
            if (value is DateTime)
            {
                JObject date = new JObject();
                date["__type"] = "Date";
                date["iso"] = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
                return date;
            }
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                JObject encoded = new JObject();
                foreach (DictionaryEntry entry in dictionary)
                {
                    encoded[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Encode(entry.Value);
                }
                return encoded;
            }
            if (value is IEnumerable && !(value is string))
            {
                JArray encoded = new JArray();
                foreach (object item in (IEnumerable)value)
                {
                    encoded.Add(Encode(item));
                }
                return encoded;
            }
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        private static object Decode(JToken token, Dictionary<string, ParseObject> known, bool withData)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JObject encoded = (JObject)token;
                    string type = (string)encoded["__type"];
                    if (type == "Date")
                    {
                        return ParseDate((string)encoded["iso"]);
                    }
                    if (type == "Pointer")
                    {
                        return Resolve((string)encoded["className"], (string)encoded["objectId"], known, withData);
                    }
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in encoded.Properties())
                    {
                        dictionary[property.Name] = Decode(property.Value, known, false);
                    }
                    return dictionary;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        // Array items are decoded with withData false, so pointers in an array
                        // hold only their ids even when the field is included, where a Parse
                        // server's include also fetches pointers held in an array.
                        list.Add(Decode(item, known, false));
                    }
                    return list;
                case JTokenType.Integer:
                    return (long)token;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Null:
                    return null;
                default:
                    return (string)token;
            }
        }

        private static ParseObject Resolve(string className, string objectId, Dictionary<string, ParseObject> known, bool withData)
        {
            string key = className + "/" + objectId;
            ParseObject parseObject;
            if (known.TryGetValue(key, out parseObject))
            {
                return parseObject;
            }
            parseObject = ParseObject.CreateWithoutData(className, objectId);
            known[key] = parseObject;
            JObject record = withData ? ReadClass(className)[objectId] as JObject : null;
            if (record != null)
            {
                Fill(parseObject, record, known, new HashSet<string>());
            }
            return parseObject;
        }

        private static JObject ReadClass(string className)
        {
            string text = ReadText(className + ".json");
            if (text == null)
            {
                return new JObject();
            }
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.DateParseHandling = DateParseHandling.None;
            return JsonConvert.DeserializeObject<JObject>(text, settings);
        }

        private static string KeyOf(ParseObject parseObject)
        {
            return parseObject.ClassName + "/" + parseObject.ObjectId;
        }

        private static DateTime? ParseDate(string iso)
        {
            return iso == null ? (DateTime?)null : DateTime.Parse(iso, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        private static string NewObjectId()
        {
            char[] id = new char[10];
            for (int i = 0; i < id.Length; i++)
            {
                id[i] = IdCharacters[Random.Shared.Next(IdCharacters.Length)];
            }
            return new string(id);
        }
    }
}
