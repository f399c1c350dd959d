using Newtonsoft.Json;

/// <summary>
/// A tip offered after failing a level: its id and the level it is for (empty for any level).
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PostGameHint
{
    [JsonProperty]
    public string Id;

    [JsonProperty]
    public string LevelId;
}
