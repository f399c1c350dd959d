/*
 * Forwards custom events and in-app purchase verification to the Spitfire event and commerce
 * calls. VerifyPurchase looks up the product by its iOS id, packs the receipt as Base64 JSON, adds
 * local price and currency, and passes VerifySuccess, which only logs the outcome.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZalviZo;

public class AmplitudeVelroNoBridge : MonoBehaviour
{
	
	private string GetVerificationString(string originalJson, string signature)
	{
		SimpleJSON.JSONNode iOSReceiptInfo = new SimpleJSON.JSONClass();
		
		iOSReceiptInfo["SKPaymentTransactionReceiptSignedData"] = originalJson;
		iOSReceiptInfo["SKPaymentTransactionReceiptSignature"] = signature;
		
		var jsonBytes = System.Text.Encoding.UTF8.GetBytes(iOSReceiptInfo.ToString());
		string productData = System.Convert.ToBase64String(jsonBytes);
		return productData;
	}
	
	public void SendEvent(string eventName, Dictionary<string, object> eventData)
	{
		Spitfire.VelronoEvents.LogCustomEvent(eventName, eventData);
	}
	
	public void VerifyPurchase(IAPOfferType offerType, IAPReceiptData receiptData, Dictionary<string, object> extraData)
	{
		var prodInfo = Spitfire.CommerceMethods.GetProductWithName(offerType.iOSProductID);

		// With no receipt, an empty string is sent as the verification data.
		string data = string.Empty;
		if(receiptData != null)
		{
			data = GetVerificationString(receiptData.ReceiptInfo, receiptData.Signature);
		}

		// extraData must not be null; it is changed in place, and any existing localPrice or
		// localCurrency values are overwritten.
		extraData["localPrice"] = offerType.GetPrice();
		extraData["localCurrency"] = Singleton<IAPOffers>.Instance.MainCurrencyType;
		
		Spitfire.CommerceMethods.VerifyCoinsInAppPurchase(prodInfo, data, VerifySuccess, extraData, Singleton<IAPOffers>.Instance.MainCurrencyType);
	}

	private void VerifySuccess(bool success)
	{
		Debug.Log("Purchase verify success? " + success);
	}

}
