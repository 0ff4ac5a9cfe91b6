// Stand-in for the IronSource ad SDK (offerwall only). There is no ad network behind it: no offerwall
// is ever available, so showing one fails, and it credits nothing by itself. The native SDK's
// callbacks are the static methods of IronSourceEvents, which raise its events.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSource
{
	private static IronSource s_agent = new IronSource();

	public static IronSource Agent
	{
		get { return s_agent; }
	}

	public void showOfferwall()
	{
		showOfferwall(string.Empty);
	}

	public void showOfferwall(string placementName)
	{
		Debug.Log("IronSource: showOfferwall " + placementName);
		IronSourceEvents.onOfferwallShowFailed(new IronSourceError(509, "No offerwall available"));
	}

	public void getOfferwallCredits()
	{
		Debug.Log("IronSource: getOfferwallCredits");
	}
}

public static class IronSourceEvents
{
	public static event Action<bool> onOfferwallAvailableEvent;
	public static event Action onOfferwallOpenedEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	public static event Action onOfferwallClosedEvent;
	public static event Action<IronSourceError> onOfferwallShowFailedEvent;
	public static event Action<IronSourceError> onGetOfferwallCreditsFailedEvent;

	public static void onOfferwallAvailable(bool available) { if (onOfferwallAvailableEvent != null) onOfferwallAvailableEvent(available); }
	public static void onOfferwallOpened() { if (onOfferwallOpenedEvent != null) onOfferwallOpenedEvent(); }
	public static void onOfferwallAdCredited(Dictionary<string, object> credits) { if (onOfferwallAdCreditedEvent != null) onOfferwallAdCreditedEvent(credits); }
	public static void onOfferwallClosed() { if (onOfferwallClosedEvent != null) onOfferwallClosedEvent(); }
	public static void onOfferwallShowFailed(IronSourceError error) { if (onOfferwallShowFailedEvent != null) onOfferwallShowFailedEvent(error); }
	public static void onGetOfferwallCreditsFailed(IronSourceError error) { if (onGetOfferwallCreditsFailedEvent != null) onGetOfferwallCreditsFailedEvent(error); }
}

public class IronSourceError
{
	private int m_code;
	private string m_description;

	public IronSourceError(int code, string description)
	{
		m_code = code;
		m_description = description;
	}

	public override string ToString()
	{
		return m_code + " : " + m_description;
	}
}
