using Newtonsoft.Json;

namespace AssetReferenceSystem
{
	/// <summary>
	/// What every asset reference has whatever kind of asset it names: the Resources path of the
	/// asset. In data files (the AppData JSON and the data assets) a reference is written as that
	/// path, e.g. "PieceTypes/RedPiece".
	/// </summary>
	[JsonConverter(typeof(AssetReferenceJsonConverter))]
	public interface IAssetReference
	{
		/// <summary>
		/// Null or empty for a reference made from an asset in hand or naming nothing.
		/// </summary>
		string ResourcePath { get; set; }
	}
}
