/*
 * Wraps the IronSource offerwall. It shows the wall and tracks availability, and it turns credited
 * offers into RewardOfferwall cloud-script requests whose replies update the local currency
 * balance. Credits are requested when the game loads and when the bank tab opens. After the wall
 * is first closed, they are also requested every 300 seconds. Input is locked for each credited
 * offer and unlocked as each RewardOfferwall reply arrives, so requests and replies must stay
 * paired.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab.Json;
using UnityEngine;

public class OfferwallController : MonoBehaviour
{
    /// <summary>
    /// Shared with LocalCloudScript's RewardOfferwall: the currency code and its balance after the
    /// reward.
    /// </summary>
    public class RewardOfferwallResponse
    {
        public string VirtualCurrency;
        public int Balance;
    }

    static private OfferwallController s_instance;

    public static bool Exists()
    {
        return s_instance != null;
    }

    public static OfferwallController Instance
    {
        get { return s_instance; }
    }

    /// <summary>
    /// Mirrors the latest availability reported by IronSource and is false until the first such
    /// event.
    /// </summary>
    public bool IsOfferwallReady { get; private set; }

    public void Show()
    {
        IronSource.Agent.showOfferwall();
    }

    public void Show(string placementName)
    {
        IronSource.Agent.showOfferwall(placementName);
    }

    private void Awake()
    {
        s_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    /// <summary>
    /// Subscriptions follow enable and disable, so a disabled controller neither credits offers nor
    /// reacts to GameLoaded.
    /// </summary>
    private void OnEnable()
    {
        EventManager.Load.GameLoaded += HandleGameLoaded;

        IronSourceEvents.onOfferwallAvailableEvent += OfferwallAvailable;
        IronSourceEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
        IronSourceEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
        IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
        IronSourceEvents.onOfferwallShowFailedEvent += OfferwallShowFailEvent;
        IronSourceEvents.onGetOfferwallCreditsFailedEvent += GetOfferwallCreditsFailEvent;
    }

    private void OnDisable()
    {
        EventManager.Load.GameLoaded -= HandleGameLoaded;

        IronSourceEvents.onOfferwallAvailableEvent -= OfferwallAvailable;
        IronSourceEvents.onOfferwallOpenedEvent -= OfferwallOpenedEvent;
        IronSourceEvents.onOfferwallAdCreditedEvent -= OfferwallAdCreditedEvent;
        IronSourceEvents.onOfferwallClosedEvent -= OfferwallClosedEvent;
        IronSourceEvents.onOfferwallShowFailedEvent -= OfferwallShowFailEvent;
        IronSourceEvents.onGetOfferwallCreditsFailedEvent -= GetOfferwallCreditsFailEvent;
    }

    private void HandleGameLoaded()
    {
        IronSource.Agent.getOfferwallCredits();
    }

    private void HandleOpenSupplyStore(string tab, string source)
    {
        if (tab == "bank")
        {
            IronSource.Agent.getOfferwallCredits();
        }
    }

    //Event:OnOfferwall Avilable
    private void OfferwallAvailable(bool available)
    {
        Debug.LogError("OfferwallController::OfferwallAvailable");
        IsOfferwallReady = available;
    }

    //Event:OnOfferWall InitFailed
    private void OfferwallInitFailEvent(IronSourceError error)
    {
        Debug.LogError("OfferwallController::OfferwallInitFailEvent: Error: " + error);
    }

    //OnOfferwallOpened event.
    private void OfferwallOpenedEvent()
    {
        Debug.Log("OfferwallController::OfferwallOpenedEvent");
    }

    //OnOfferwallShowFailed event.
    private void OfferwallShowFailEvent(IronSourceError error)
    {
        Debug.Log("OfferwallController::OfferwallShowFailEvent: Error: " + error);
    }

    //This method Is Called Every time user completes an Offer.
    private void OfferwallAdCreditedEvent(Dictionary<string, object> dict)
    {
        int amount = int.Parse(dict["credits"].ToString());
        if (amount <= 0)
            return;
        Debug.Log("OfferwallController::OfferwallAdCreditedEvent: I got OfferwallAdCreditedEvent, current credits = " + amount + ", totalCredits = " + dict["totalCredits"]);

        GameSystem.InputLock();
        if (m_pendingRewards++ == 0)
            EventManager.Cloud.CloudScriptResponse += HandleRewardOfferwall;
        JsonObject reward = new JsonObject();
        reward.Add("currency", "CN");
        reward.Add("amount", amount);
        EventManager.Cloud.OnCloudScriptRequest("RewardOfferwall", reward);
    }



    //Called when retrieving the offerwall credits fails.
    void GetOfferwallCreditsFailEvent(IronSourceError error)
    {
        Debug.Log("OfferwallController::GetOfferwallCreditsFailEvent: Error: " + error);
    }

    //This method is called when Offerwall is closed.
    void OfferwallClosedEvent()
    {
        Debug.Log("OfferwallController::OfferwallClosedEvent");

        // The flag stays set once the loop starts, so later closes never start a second polling
        // loop.
        if (!m_bSafetyCoroutineRunning)
        {
            m_bSafetyCoroutineRunning = true;
            StartCoroutine(_SafetyCoroutine());
        }
    }

    private bool m_bSafetyCoroutineRunning = false;
    private int m_pendingRewards = 0;
    private IEnumerator _SafetyCoroutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(300);
            IronSource.Agent.getOfferwallCredits();
        }
    }

    /// <summary>
    /// Ignores replies for other functions. Example: two credits before any reply raise the pending
    /// count to 2; the first reply drops it to 1 and keeps the handler, and the second drops it to
    /// 0 and detaches it. args is read as a PlayFab JsonObject, and the balance is saved and
    /// broadcast as a one-entry currencies map. Input is unlocked even if deserialization returns
    /// null.
    /// </summary>
    private void HandleRewardOfferwall(string function, object args)
    {
        if (function != "RewardOfferwall")
            return;
        if (--m_pendingRewards == 0)
            EventManager.Cloud.CloudScriptResponse -= HandleRewardOfferwall;
        string json = ((JsonObject)args).ToString();
        RewardOfferwallResponse response = JsonWrapper.DeserializeObject<RewardOfferwallResponse>(json);
        if (response != null)
        {
            SaveController.UpdateCurrency(response.VirtualCurrency, response.Balance, false);
            Dictionary<string, int> currencies = new Dictionary<string, int>();
            currencies.Add(response.VirtualCurrency, response.Balance);
            EventManager.Cloud.OnCurrenciesResponse(currencies);
        }
        GameSystem.InputUnlock();
    }
}
