// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file under GAME_DATA_DIR, and Resources loaded from the Resources folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        /// <summary>The folder for the player's data: GAME_DATA_DIR, or ./userdata.</summary>
        public static string DataDirectory
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                dir = string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "userdata") : Path.GetFullPath(dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(DataDirectory, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                }
                return s_values;
            }
        }

        /// <summary>Drops the values held in memory, so the next read comes from the file (a new start).</summary>
        public static void Reload()
        {
            s_values = null;
        }

        private static T Get<T>(string key, T defaultValue)
        {
            // Numbers come back from the JSON file as long or double, so the value is converted to
            // the requested type: a stored "12" read with GetInt gives 12, and a stored "abc"
            // throws; Unity instead returns the default when a key holds another type.
            return Values.TryGetValue(key, out object value) && value != null ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Each change is written to the file at once, unlike Unity, which writes PlayerPrefs
            // to disk only on Save or when the application quits.
            Save();
        }

        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(m_bytes); }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        /// <summary>The Resources folder beside the program.</summary>
        public static string RootFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Makes an object that the Player built (a prefab) loadable under a path.</summary>
        public static void Register(string path, Object asset)
        {
            s_registered[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>Forgets the registered prefabs and the loaded assets (which may hold them): a fresh engine, for tests.</summary>
        internal static void Forget()
        {
            s_registered.Clear();
            s_loaded.Clear();
        }

        /// <summary>Nothing to do: loaded assets are plain objects, which the garbage collector frees once unused.</summary>
        public static void UnloadUnusedAssets()
        {
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            if (s_registered.TryGetValue(path, out Object registered) && type.IsInstanceOfType(registered))
            {
                return registered;
            }
            string key = type.FullName + ":" + path;
            if (s_loaded.TryGetValue(key, out Object cached) && cached)
            {
                return cached;
            }
            // One asset a path, whatever type it is asked for as: a piece type loaded as a Harvestable is the same piece type.
            foreach (KeyValuePair<string, Object> loadedAsset in s_loaded)
            {
                if (loadedAsset.Key.EndsWith(":" + path) && loadedAsset.Value is ScriptableObject && type.IsInstanceOfType(loadedAsset.Value))
                {
                    return loadedAsset.Value;
                }
            }
            Object loaded = LoadFile(path, type);
            if (loaded != null)
            {
                loaded.name = Path.GetFileName(path);
                s_loaded[key] = loaded;
            }
            return loaded;
        }

        private static Object LoadFile(string path, Type type)
        {
            string basePath = Path.Combine(RootFolder, path);
            if (typeof(Texture).IsAssignableFrom(type))
            {
                // Only .png and .jpg files are found here; Unity also imports other image formats
                // as textures.
                foreach (string ext in new[] { ".png", ".jpg" })
                {
                    if (File.Exists(basePath + ext))
                    {
                        Texture2D tex = new Texture2D(2, 2);
                        tex.LoadImage(File.ReadAllBytes(basePath + ext));
                        return tex;
                    }
                }
                return null;
            }
            // Only .json, .txt and .bytes files are read as text here; Unity also imports other
            // text extensions, such as .xml, .html and .csv, as TextAssets.
            foreach (string ext in new[] { ".json", ".txt", ".bytes" })
            {
                string file = basePath + ext;
                if (!File.Exists(file))
                {
                    continue;
                }
                if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
                {
                    return ReadAsset(File.ReadAllText(file), type);
                }
                return new TextAsset(File.ReadAllBytes(file));
            }
            return null;
        }

        /// <summary>Makes a data asset from JSON whose keys are its serialized field names; a string where an asset is wanted is a Resources path.</summary>
        public static ScriptableObject ReadAsset(string json, Type type)
        {
            JObject data = JObject.Parse(json);
            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new SerializedFieldResolver(),
                Converters = { new AssetPathConverter() }
            });
            return ReadAsset(data, type, serializer);
        }

        /// <summary>The asset's class is the one its "m_Script" key names, when that is the requested type or derives from it.</summary>
        private static ScriptableObject ReadAsset(JObject data, Type type, JsonSerializer serializer)
        {
            string script = (string)data["m_Script"];
            if (script != null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type named = assembly.GetType(script, false);
                    if (named != null && type.IsAssignableFrom(named))
                    {
                        type = named;
                        break;
                    }
                }
                data.Remove("m_Script");
            }
            ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
            serializer.Populate(data.CreateReader(), asset);
            Serialization.FillDefaults(asset);
            return asset;
        }

        /// <summary>Reads and writes the fields the engine serializes: public ones and those marked SerializeField.</summary>
        private sealed class SerializedFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized)
                        {
                            members.Add(f);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is ConstructorInfo ctor)
                {
                    contract.DefaultCreator = () => ctor.Invoke(null);
                }
                return contract;
            }
        }

        private sealed class AssetPathConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.String)
                {
                    return Load((string)token, objectType);
                }
                if (token is JObject inline && typeof(ScriptableObject).IsAssignableFrom(objectType))
                {
                    return ReadAsset(inline, objectType, serializer);
                }
                return null;
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
            }
        }
    }
}
