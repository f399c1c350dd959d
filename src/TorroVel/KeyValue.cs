namespace TorroVel
{
    /// <summary>
    /// Data class representing the values to use for a conversion request.
    /// </summary>
    public class KeyValue
    {
        /// <summary>
        /// Property names stay lowercase because Json.NET uses them as the field names by default.
        /// </summary>
        public string key { get; set; }
        public string value { get; set; }
    }
}
