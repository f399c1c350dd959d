using Newtonsoft.Json;

/// <summary>
/// Adds no fields; the type only marks the swap boost apart from other in-game boosts.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class SwapPiecesBoostData : InGameBoostData
{
}
