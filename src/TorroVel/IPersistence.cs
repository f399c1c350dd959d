namespace TorroVel
{
    /// <summary>
    /// Key/value storage for the client's data (the player, cached settings, commerce details, wallets and
    /// requests waiting to be sent). Values are stored as JSON and read back as the type asked for.
    /// </summary>
    public interface IPersistence
    {
        /// <summary>
        /// The value stored under key, or defaultValue when nothing (readable) is stored there.
        /// </summary>
        T Get<T>(string key, T defaultValue = default(T));

        /// <summary>
        /// Stores value under key, replacing what was there. Storing null removes the key.
        /// </summary>
        void Put<T>(string key, T value);
    }
}
