using System;
using System.Security.Cryptography;
using System.Text;

namespace TorroVel
{
    /// <summary>
    /// The client's cryptography. One shared 256-bit key (given as 64 hex digits) is handed to both the
    /// storage and the request queue; each derives its own key from it (HKDF-SHA256 with a purpose label),
    /// so the stored files and the request signatures never use the same key.
    /// Stored data is sealed with AES-256-GCM: [format byte][12-byte nonce][16-byte tag][ciphertext], with
    /// the storage key's name as associated data, so a file that was altered, or copied under another
    /// name, does not open. Requests are signed with HMAC-SHA256.
    /// </summary>
    public static class Encryption
    {
        private const byte FormatVersion = 1;
        private const int KeySize = 32;
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private const int HeaderSize = 1 + NonceSize + TagSize;

        /// <summary>
        /// Reads a key written as hex digits, two per byte, e.g. "00ff" gives { 0x00, 0xFF }.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            return Convert.FromHexString(hex);
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, the time format the server reads.
        /// </summary>
        public static long GetEpochTimestamp()
        {
            return Utils.GetEpochTimestamp();
        }

        /// <summary>
        /// A key of its own for one use of the shared key, e.g. "TorroVel.Persistence".
        /// </summary>
        public static byte[] DeriveKey(byte[] sharedKey, string purpose)
        {
            return HKDF.DeriveKey(HashAlgorithmName.SHA256, sharedKey, KeySize, null, Encoding.UTF8.GetBytes(purpose));
        }

        public static byte[] Encrypt(byte[] key, byte[] plaintext, byte[] associatedData)
        {
            byte[] sealedData = new byte[HeaderSize + plaintext.Length];
            sealedData[0] = FormatVersion;
            Span<byte> nonce = sealedData.AsSpan(1, NonceSize);
            Span<byte> tag = sealedData.AsSpan(1 + NonceSize, TagSize);
            Span<byte> ciphertext = sealedData.AsSpan(HeaderSize);
            RandomNumberGenerator.Fill(nonce);

            using (AesGcm aes = new AesGcm(key, TagSize))
            {
                aes.Encrypt(nonce, plaintext, ciphertext, tag, associatedData);
            }
            return sealedData;
        }

        /// <summary>
        /// Opens data sealed by Encrypt with the same key and associated data. Throws CryptographicException
        /// when the data is not in this format or does not authenticate.
        /// </summary>
        public static byte[] Decrypt(byte[] key, byte[] sealedData, byte[] associatedData)
        {
            if (sealedData.Length < HeaderSize || sealedData[0] != FormatVersion)
            {
                throw new CryptographicException("Not a sealed data block of format " + FormatVersion);
            }

            ReadOnlySpan<byte> nonce = sealedData.AsSpan(1, NonceSize);
            ReadOnlySpan<byte> tag = sealedData.AsSpan(1 + NonceSize, TagSize);
            ReadOnlySpan<byte> ciphertext = sealedData.AsSpan(HeaderSize);
            byte[] plaintext = new byte[ciphertext.Length];

            using (AesGcm aes = new AesGcm(key, TagSize))
            {
                aes.Decrypt(nonce, ciphertext, tag, plaintext, associatedData);
            }
            return plaintext;
        }

        /// <summary>
        /// HMAC-SHA256 of the UTF-8 message, as lowercase hex.
        /// </summary>
        public static string Sign(byte[] key, string message)
        {
            byte[] mac = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(message));
            return Convert.ToHexString(mac).ToLowerInvariant();
        }
    }
}
