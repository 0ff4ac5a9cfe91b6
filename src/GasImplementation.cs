/*
 * Loads network and campaign definition text after the base client reports a login, from assigned
 * TextAssets or by download from base_url, and stores it in fields. Every source ends in GetText,
 * which stores the text by id or shows an alert on error.
 */
using UnityEngine;
using System;
using System.Collections;


public class GasImplementation : MonoBehaviour
{
	[SerializeField] private string base_url = string.Empty;
	[SerializeField] TextAsset networkAsset;
	[SerializeField] bool m_dontFetchCampaign = false;
	[SerializeField] TextAsset campaignAsset;
	
	string networks, campaigns; // These store the actual assets (JSON) from the servers
	
	
	void Start()
	{
		StartCoroutine(_waitToStart());
		DontDestroyOnLoad(gameObject);
	}
	
	
	
	IEnumerator _waitToStart()
	{
		
		while (!BaseClientPlugin.LoggedIn)
		{
			yield return null;
		}
		if (networkAsset != null )
		{
			GetText("networks", networkAsset.text, string.Empty);
		}
		else
		{
			// A random t value gives each request a distinct URL, so caches keyed on URL cannot
			// match it.
			string url = base_url + "/AdNetworkDefinitions.txt?t=" + UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			StartCoroutine(GetTextAtURL("networks", url, GetText) );
		}
		
		if (campaignAsset != null)
		{
			GetText("campaigns", campaignAsset.text, string.Empty);
		}
		else if (!m_dontFetchCampaign)
		{
			string url = base_url + "/AdCampaignDefinitions.txt?t=" + UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			StartCoroutine(GetTextAtURL("campaigns", url, GetText) );
		}
		else
		{
			// With no asset and fetching turned off, campaigns are set to an empty JSON array
			// rather than left null.
			GetText("campaigns", "[]", string.Empty);
		}
	}
	
	
	void GetText(string id, string text, string error)
	{
		// On error, both stored fields keep their current values.
		if (!string.IsNullOrEmpty(error))
		{
			AlertPop.ShowAlert("gasLoad", "AP_GAS_CantGetAsset_Title", Utils.Localize("AP_GAS_CantGetAsset_Msg", new string[] { error } ) );
			return;
		}
		if (id == "networks")
		{
			networks = text;
		}
		if (id == "campaigns")
		{
			campaigns = text;
		}
	}
	
	
	IEnumerator GetTextAtURL(string id, string url, Action<string, string, string> getText)
	{
		using WWW stream = new WWW(url);
		while (!stream.isDone)
		{
			yield return null;
		}
		if (!string.IsNullOrEmpty(stream.error))
		{
			if (getText != null)
			{
				getText(id, string.Empty, stream.error);
			}
			yield break;
		}
		if (getText != null)
		{
			// Success passes a null error, which GetText treats the same as empty.
			getText(id, stream.text, null);
		}
	}
	
}
