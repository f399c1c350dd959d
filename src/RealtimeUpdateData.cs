using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// Class that holds all data from the backend for a completed or failed item buy.  The data
/// arrives loosely typed, so this class provides a conversion
/// step on load to translate the types back to their correct values.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class RealtimeUpdateData
{
    [JsonProperty]
    public RealtimeUpdateStatus Status;
    [JsonProperty]
    public string GemPackID;
    [JsonProperty]
    public long TransactionID;

    /// <summary>
    /// Handles conversion to correct value types
    /// </summary>
    /// <param name="data"></param>
    public RealtimeUpdateData(Dictionary<string, object> data)
    {
        // Backend numbers arrive boxed as long, so the value is unboxed as long before the enum
        // cast.
        Status = (RealtimeUpdateStatus)(long)data["Status"];
        GemPackID = (string)data["GemPackID"];
        // The transaction id is read from the PaymentID key.
        TransactionID = (long)data["PaymentID"];
    }
}
