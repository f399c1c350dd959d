using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace TorroVel
{
    /// <summary>
    /// IPersistence kept as one encrypted file per key in a folder of its own (the key's name, escaped, plus
    /// ".dat"). Each file is the value's JSON sealed by Encryption with a key derived from the shared key.
    /// A file that is missing, damaged or sealed with another key reads as the default value.
    /// </summary>
    public class FilePersistence : IPersistence
    {
        private const string KeyPurpose = "TorroVel.Persistence";
        private const string FileExtension = ".dat";

        private readonly string m_directory;
        private readonly byte[] m_key;

        public FilePersistence(string directory, byte[] sharedKey)
        {
            m_directory = directory;
            m_key = Encryption.DeriveKey(sharedKey, KeyPurpose);
            Directory.CreateDirectory(m_directory);
        }

        public T Get<T>(string key, T defaultValue = default(T))
        {
            string path = GetPath(key);
            if (!File.Exists(path))
            {
                return defaultValue;
            }

            try
            {
                byte[] json = Encryption.Decrypt(m_key, File.ReadAllBytes(path), Encoding.UTF8.GetBytes(key));
                T value = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(json), Velrono.SerializerSettings);
                return value == null ? defaultValue : value;
            }
            catch (Exception e) when (e is CryptographicException || e is JsonException || e is IOException)
            {
                DebugLog.LogWarning("[FilePersistence] Could not read '" + key + "': " + e.Message);
                return defaultValue;
            }
        }

        public void Put<T>(string key, T value)
        {
            string path = GetPath(key);
            try
            {
                if (value == null)
                {
                    File.Delete(path);
                    return;
                }

                byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, Velrono.SerializerSettings));
                byte[] sealedData = Encryption.Encrypt(m_key, json, Encoding.UTF8.GetBytes(key));

                // Written beside the file first and moved over it, so a crash mid-write leaves the old value.
                string temporaryPath = path + ".tmp";
                File.WriteAllBytes(temporaryPath, sealedData);
                File.Move(temporaryPath, path, true);
            }
            catch (IOException e)
            {
                DebugLog.LogError("[FilePersistence] Could not write '" + key + "': " + e.Message);
            }
        }

        private string GetPath(string key)
        {
            return Path.Combine(m_directory, Uri.EscapeDataString(key) + FileExtension);
        }
    }
}
