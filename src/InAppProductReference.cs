/*
 * Store product reference holding separate iOS and Android ids, serialized by Unity and by
 * Json.NET (opt-in members only). Offer lookup uses only the Android id and returns null when it
 * is empty.
 */
using UnityEngine;
using ZalviZo;

using Newtonsoft.Json;
[JsonObject(MemberSerialization.OptIn)]
[System.Serializable]
public class InAppProductReference 
{
	[SerializeField]
	[JsonProperty]
	private string m_iOSProductId;
	
	[JsonProperty]
	[SerializeField]
	private string m_androidProductId;
	
	public InAppProductReference()
	{
	}

	public PotionPopOfferType GetIAPOffer()
	{
		if( HasIAPOfferReference() )
		{
			return IAPOffers.Instance.OfferForProductID(GetOfferId()) as PotionPopOfferType;
		}

		return null;
	}

	private bool HasIAPOfferReference()
	{
		return !string.IsNullOrEmpty( m_androidProductId );
	}

	private string GetOfferId()
	{
		return m_androidProductId;
	}
}
