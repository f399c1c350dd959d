using System;
using Newtonsoft.Json;

namespace AssetReferenceSystem
{
	/// <summary>
	/// Reads and writes an asset reference as the Resources path of its asset; null or an empty
	/// string is a reference to nothing (its Get answers null). Each reference class has one
	/// constructor taking the asset, which is given null here: the asset is loaded from the path
	/// when first asked for.
	/// </summary>
	public class AssetReferenceJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return typeof(IAssetReference).IsAssignableFrom(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			string path;
			if (reader.TokenType == JsonToken.Null)
			{
				path = null;
			}
			else if (reader.TokenType == JsonToken.String)
			{
				path = (string)reader.Value;
			}
			else
			{
				throw new JsonSerializationException("An asset reference is written as a Resources path, not " + reader.TokenType + " (" + reader.Path + ")");
			}

			IAssetReference reference = (IAssetReference)Activator.CreateInstance(objectType, new object[] { null });
			reference.ResourcePath = path;
			return reference;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			IAssetReference reference = value as IAssetReference;
			if (reference == null || string.IsNullOrEmpty(reference.ResourcePath))
			{
				writer.WriteNull();
			}
			else
			{
				writer.WriteValue(reference.ResourcePath);
			}
		}
	}
}
