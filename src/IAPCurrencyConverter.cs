using System.Collections;
using System.Collections.Generic;
using ZalviZo;

public class IAPCurrencyConverter : Singleton<IAPCurrencyConverter>
{
	public event System.Action<IAPOfferType, IAPReceiptData, double> OnIAPSuccessWithCurrencyConversion;
	
	private bool m_initialised;

	/// <summary>
	/// Subscribes only after AppConfiguration is initialised; purchases made earlier are not
	/// converted or tracked.
	/// </summary>
	IEnumerator Start()
	{
		while (!Singleton<AppConfiguration>.Instance.Initialised)
		{
			yield return null;
		}

		Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade += HandleOnSuccessfulPurchaseMade;
		
		m_initialised = true;
	}
	
	private void HandleOnSuccessfulPurchaseMade(IAPOfferType offerType, IAPReceiptData receiptData)
	{
		if (m_initialised 
			&& Singleton<BuildConfig>.Instance.GetAreIAPsEnabled())
		{
			StartCoroutine (ConvertCurrencyCoroutine(offerType, receiptData));
		}
	}
	
	private IEnumerator ConvertCurrencyCoroutine(IAPOfferType offerType, IAPReceiptData receiptData)
	{
		// Price in the store's main currency, sent to the Parse cloud function convertCurrency.
		double amountPaid = offerType.GetPrice();
		
		// Get the price in US dollars
		var convertParams = new Dictionary<string, object>();
		convertParams.Add ("cost", amountPaid);
		convertParams.Add ("currencyCode", Singleton<IAPOffers>.Instance.MainCurrencyType);

		ParseCloudCallWaiter<object> callWaiter = new ParseCloudCallWaiter<object>("convertCurrency", convertParams);
		// Up to 10 attempts are allowed for the call.
		callWaiter.MaxAttempts = 10;
		
		while (!callWaiter.IsDone()) 
		{
			yield return null;
		}
		
		// Only a double result counts; any other result type takes the fallback path.
		if (!callWaiter.IsError() && callWaiter.GetResult() is double)
		{
			double priceInDollars = (double)callWaiter.GetResult();
			
			DebugLog.Log("[IAPCurrencyConverter] Parse convertCurrency success. Price in dollars == " + priceInDollars);
			Singleton<SaveData>.Instance.ProgressModel.TrackPlayerSpend(priceInDollars);
			
			if(OnIAPSuccessWithCurrencyConversion != null)
			{
				// The event is raised only after a successful conversion; the fallback tracks 0.5
				// without raising it.
				OnIAPSuccessWithCurrencyConversion(offerType, receiptData, priceInDollars);
			}
		}
		else
		{		
			// No internet so assume a USD price of $0.5 (the old default setting). 
			// That way if the find offline they'll get treated as if they found the $0.5 IAP. 
			// If they use offline codes then don't kick back an error cos that'll send them back to android market pages rather than just the gem shower.
			Singleton<SaveData>.Instance.ProgressModel.TrackPlayerSpend(0.5);
		}
	}
	
	private void OnDestroy()
	{
		Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade -= HandleOnSuccessfulPurchaseMade;	
	}
}
