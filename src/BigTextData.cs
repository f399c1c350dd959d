using Newtonsoft.Json;

/// <summary>
/// The text of a big-text server message in one language. The message's value is a JSON object
/// keyed by language code, each entry holding a title and a body.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class BigTextData
{
    [JsonProperty]
    public string TitleText;

    [JsonProperty]
    public string BodyText;
}
