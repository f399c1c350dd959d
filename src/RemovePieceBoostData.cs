/*
 * Declares the in-game boost that removes a piece; it adds nothing to its base.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class RemovePieceBoostData : InGameBoostData
{
}
