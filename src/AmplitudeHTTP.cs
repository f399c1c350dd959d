/*
 * Builds an analytics event, serializes it to JSON and sends it with the API key through the Parse
 * cloud function "amplitudeAnalytics". A coroutine then polls the call each frame and logs its
 * result. Init must run before SendEvent, or api_key is sent as null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HTTP;
using Parse;
using Parse.Internal;
using ZalviZo;
using Newtonsoft.Json;


public class AmplitudeHTTP : Singleton<AmplitudeHTTP>
{
	private string m_apiKey;
	private string m_userId;
	
	public void SetUserId(string userId)
	{
		m_userId = userId;
	}
	
	public void Init(string apiKey)
	{
		m_apiKey = apiKey;
	}
	
	public void SendEvent(string eventName, IDictionary<string, object> eventParamData)
	{
		//standard Amplitude event params
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		
		// Identity falls back in order: the Parse user id, then the saved device id, then a fixed
		// anonymous user id, so exactly one of user_id or device_id is added.
		if(ParseUser.CurrentUser != null)
		{
			eventParams.Add("user_id", ParseUser.CurrentUser.ObjectId);
		}
		else if(Singleton<SaveData>.Instance.StatusModel != null)
		{
			eventParams.Add("device_id", Singleton<SaveData>.Instance.StatusModel.UniqueUserId);
		}
		else
		{
			eventParams.Add("user_id", "ANONYMOUS_WEBGL_");
		}
		
		eventParams.Add("event_type", eventName);
		
		if(eventParamData != null)
		{
			eventParams.Add("event_properties", eventParamData);
		}
		
		eventParams.Add("app_version", Singleton<VersionNumber>.Instance.GetVersionString());
		eventParams.Add("platform", "Web");
		eventParams.Add("os_name", "Chrome");
		
		// The event travels as a JSON string inside the outer payload, not as a nested object.
		var jsonEventParams = JsonConvert.SerializeObject(eventParams);
		
		var data = new Dictionary<string, object>();
		data["api_key"] = m_apiKey;
		data["event"] = jsonEventParams;
		
		var hw = new ParseCloudCallWaiter<string>("amplitudeAnalytics", data);
		
		StartCoroutine(WaitForCloudCall(hw));
	}
	
	IEnumerator WaitForCloudCall(ParseCloudCallWaiter<string> pccW)
	{
		while(!pccW.IsDone())
		{
			yield return null;
		}
		
		DebugLog.Log("{PARSE AMPLITUDE BRIDGE} " + pccW.GetResult());
	}
}
