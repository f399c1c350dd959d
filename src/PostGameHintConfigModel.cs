/*
 * JSON-mapped settings: fails needed before a post-game hint shows, and the hint list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class PostGameHintConfigModel
{
    [JsonProperty]
    public int NumberOfFailsBeforeHintShows;
    [JsonProperty]
    public List<PostGameHint> PostGameHints;
}
