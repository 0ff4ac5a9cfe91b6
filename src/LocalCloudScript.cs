/*
 * Serves cloud-script calls locally. It listens for CloudScriptRequest events, runs the handler
 * that matches the function name against the local save and inventory, and replies through
 * OnCloudScriptResponse under the same function name. Some handlers read args as a JObject and
 * deserialize it into a small request class; others cast args directly to a request type or a
 * string. Each caller must therefore send the shape its handler expects. Currency changes go
 * through GameSave, and item grants and revokes go through LocalClientPlugin.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prime31;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocalCloudScript : MonoBehaviour
{
	/// <summary>
	/// Subscribes here and unsubscribes in OnDestroy, so a destroyed instance stops answering
	/// requests.
	/// </summary>
	private void Awake()
	{
		EventManager.Cloud.CloudScriptRequest += HandleCloudScriptRequest;
	}

	private void OnDestroy()
	{
		EventManager.Cloud.CloudScriptRequest -= HandleCloudScriptRequest;
	}

	/// <summary>
	/// Dispatches on the exact function name. An unknown name leaves the response null, and that
	/// null is still sent back, so the caller gets a reply for the function it asked for.
	/// </summary>
	private void HandleCloudScriptRequest(string function, object args)
	{
		object cloudResponse = null;
		switch (function)
		{
		case "GetTime":
			cloudResponse = GetTime(args);
			break;
		case "DeleteVillage":
			cloudResponse = DeleteVillage(args);
			break;
		case "ConfirmTransaction":
			cloudResponse = ConfirmTransaction(args);
			break;
		case "AdWatched":
			cloudResponse = AdWatched(args);
			break;
		case "RevokeInventoryItem":
			cloudResponse = RevokeInventoryItem(args);
			break;
		case "AddNotification":
			cloudResponse = AddNotification(args);
			break;
		case "AddNotificationList":
			cloudResponse = AddNotificationList(args);
			break;
		case "ClearAllNotifications":
			cloudResponse = ClearAllNotifications(args);
			break;
		case "NotificationOpened":
			cloudResponse = NotificationOpened(args);
			break;
		case "RealPurchasedItem":
			cloudResponse = RealPurchasedItem(args);
			break;
		case "ConsumeItem":
			cloudResponse = ConsumeItem(args);
			break;
		case "PurchaseItem":
			cloudResponse = PurchaseItem(args);
			break;
		case "Deeplinking":
			cloudResponse = Deeplinking(args);
			break;
		case "DeleteVillageV2":
			cloudResponse = DeleteVillageV2(args);
			break;
		case "DeleteInventory":
			cloudResponse = DeleteInventory(args);
			break;
		case "RewardOfferwall":
			cloudResponse = RewardOfferwall(args);
			break;
		}
		// Null, bool, int and string results are passed through unchanged, such as
		// DeleteVillageV2's 0 or DeleteInventory's true. Any other result object is converted to a
		// JObject, so listeners receive JSON rather than a private response class.
		if (cloudResponse == null || cloudResponse is bool || cloudResponse is int || cloudResponse is string)
			EventManager.Cloud.OnCloudScriptResponse(function, cloudResponse);
		else
			EventManager.Cloud.OnCloudScriptResponse(function, JObject.FromObject(cloudResponse));
	}

	class GetTimeResponse
	{
		public DateTime t;
	}

	/// <summary>
	/// Ignores args and answers with the current UTC time in field t.
	/// </summary>
	private object GetTime(object args)
	{
		GetTimeResponse response = new GetTimeResponse();
        response.t = DateTime.UtcNow;
		return response;
	}

	/// <summary>
	/// Deletes the local save and replies with null. DeleteVillageV2 does the same but replies with
	/// 0.
	/// </summary>
	private object DeleteVillage(object args)
	{
		LocalClientPlugin.DeleteSave();
		return null;
	}

	private class ConfirmTransactionRequest
	{
		public string currency;
		public int amount;

		/// <summary>
		/// Round-trips args through a JSON string. The cast requires args to be a JObject, and its
		/// keys must match the fields currency and amount.
		/// </summary>
		public static ConfirmTransactionRequest FromArguments(object args)
		{
			string json = ((JObject)args).ToString();
			return JsonConvert.DeserializeObject<ConfirmTransactionRequest>(json);
		}
	}

	private class ConfirmTransactionResponse
	{
		public string currency;
		public bool success;
		public int amount;
	}

	/// <summary>
	/// Spends amount of the given currency if the balance covers it, and the reply always echoes
	/// the currency. On success, amount is the balance read back after spending; otherwise it is
	/// the balance before the attempt. Example: with a balance of 50 and a request for 80, the
	/// reply is success false with amount 50.
	/// </summary>
	private object ConfirmTransaction(object args)
	{
		ConfirmTransactionRequest request = ConfirmTransactionRequest.FromArguments(args);
		int initial = GameSave.GetCurrency(request.currency);
		// Checked before UseCurrency, so a short balance returns the unchanged balance without
		// touching the save.
		if (initial < request.amount)
		{
			ConfirmTransactionResponse notEnoughResult = new ConfirmTransactionResponse();
			notEnoughResult.currency = request.currency;
			notEnoughResult.success = false;
			notEnoughResult.amount = initial;
			return notEnoughResult;
		}
		if (GameSave.UseCurrency(request.currency, request.amount, "ConfirmTransaction"))
        {
			ConfirmTransactionResponse successResult = new ConfirmTransactionResponse();
			successResult.currency = request.currency;
			successResult.success = true;
			successResult.amount = GameSave.GetCurrency(request.currency);
			return successResult;
		}
		// Reached when the balance looked sufficient but UseCurrency returned false; the reply
		// then carries the balance read before the attempt.
		ConfirmTransactionResponse failedResult = new ConfirmTransactionResponse();
		failedResult.currency = request.currency;
		failedResult.success = false;
		failedResult.amount = initial;
		return failedResult;
	}

	/// <summary>
	/// rewards maps a reward key to an amount. AdWatched treats a two-character key as a currency
	/// code and any other key as an item id.
	/// </summary>
	private class AdWatchedRequest
	{
		public string campaign_id;
		public Dictionary<string, int> rewards;
		public bool ad_canceled;

		public static AdWatchedRequest FromArguments(object args)
		{
			string json = ((JObject)args).ToString();
			return JsonConvert.DeserializeObject<AdWatchedRequest>(json);
		}
	}

	private class AdWatchedResponse
	{
		public string id;
		public Dictionary<string, int> currencies;
		public List<string> items;
		public bool success;
		public string error;
	}

	/// <summary>
	/// RealPurchasedItem leaves bonus at 0 and puts the per-currency totals in bonuses.
	/// </summary>
	private class RealPurchasedItemResponse
	{
		public string sku;
		public List<ServerInventoryItem> items;
		public int bonus;
		public Dictionary<string, int> bonuses;
		public string error;
	}

	private class ConsumeItemResponse
	{
		public string sku;
		public List<ServerInventoryItem> items;
		public bool success;
		public string error;
	}

	private class PurchaseItemResponse
	{
		public string sku;
		public List<ServerInventoryItem> items;
		public Dictionary<string, int> bonuses;
		public float discount;
		public string appliedCurrency;
		public int appliedCost;
		public string error;
	}

	/// <summary>
	/// Grants ad rewards only for an ad that was not canceled and whose campaign id starts with
	/// ADC. The response starts as a failure with empty collections, so each early return only has
	/// to set error.
	/// </summary>
	private object AdWatched(object args)
	{
		AdWatchedRequest request = AdWatchedRequest.FromArguments(args);
		AdWatchedResponse response = new AdWatchedResponse()
		{
			id = request.campaign_id,
			currencies = new Dictionary<string, int>(),
			items = new List<string>(),
			success = false,
			error = string.Empty
		};
		if (request.ad_canceled)
		{
			response.success = false;
			response.error = "Ad Canceled";
			return response;
		}
		// Only the first three characters decide. Any other prefix ends with the Bad campaign id
		// error, and nothing is granted.
		if (request.campaign_id.Substring(0, 3) == "ADC")
		{
			List<string> keys = new List<string>(request.rewards.Keys);
			for (int i = 0; i < keys.Count; ++i)
			{
				string item = keys[i];
				int amount = request.rewards[item];
				// A key of exactly two characters is a currency. For example, {"XY": 20, "item01":
				// 5} adds 20 XY to the save and reports it in currencies, and grants item01 once.
				if (item.Length == 2)//currency
				{
					GameSave.GainCurrency(item, amount, "Ad Watched");
					if (response.currencies.ContainsKey(item))
						response.currencies[item] += amount;
					else
						response.currencies.Add(item, amount);
				}
				else//in case of items
				{
					// Items are granted once per key whatever their amount, and each id is listed
					// in items once.
					LocalClientPlugin.GrantItem(item);
					response.items.Add(item);
				}
			}
			response.success = true;
			return response;
		}
		response.success = false;
		response.error = "Bad campaign id " + request.campaign_id;
		return response;
	}

	/// <summary>
	/// Expects args to be the item's instance id as a string. Null args returns before RevokeItem
	/// is called, and the reply is null in both cases.
	/// </summary>
	private object RevokeInventoryItem(object args)
	{
		if (args == null)
			return null;
		string uid = args as string;
		LocalClientPlugin.RevokeItem(uid);
		return null;
	}
    /// <summary>
    /// This handler and the three below it do nothing locally and reply null.
    /// </summary>
    private object AddNotification(object args)
    {
        return null;
    }
    private object AddNotificationList(object args)
    {
        return null;
    }

    private object ClearAllNotifications(object args)
    {
        return null;
    }

    private object NotificationOpened(object args)
    {
        return null;
    }

	/// <summary>
	/// Applies only the bonuses attached to a real-money purchase. No in-game currency is spent,
	/// and the purchased item itself is not granted here. LS, TP and FD rewards are gained as
	/// currency and summed per code in bonuses; gift rewards grant an item of reward.itemType; any
	/// other rewardItem is skipped.
	/// </summary>
	private object RealPurchasedItem(object args)
	{
		string json = ((JObject)args).ToString();
		Rewards.PurchaseItemRequest request = JsonConvert.DeserializeObject<Rewards.PurchaseItemRequest>(json);
		
		LocalCloudScript.RealPurchasedItemResponse rewards = new LocalCloudScript.RealPurchasedItemResponse()
		{
			sku = request.item.id,
			items = new List<ServerInventoryItem>(),
			bonus = 0,
			bonuses = new Dictionary<string, int>(),
			error = string.Empty
		};
		for(int i = 0; i < request.bonuses.Length; ++i)
		{
			Rewards.Bonus reward = request.bonuses[i];
			switch(reward.rewardItem)
			{
				case "LS":
				case "TP":
				case "FD":
				{
					// The source tag is the purchased item's string form followed by _purchase.
					GameSave.GainCurrency(reward.rewardItem, reward.amount, request.item.ToString() + "_purchase");
					if (rewards.bonuses.ContainsKey(reward.rewardItem))
						rewards.bonuses[reward.rewardItem] += reward.amount;
					else
                        rewards.bonuses.Add(reward.rewardItem, reward.amount);
					break;
				}
				case "gift":
				{
					// GrantItem receives rewards.items by ref, so whatever it places there is
					// returned to the caller.
					LocalClientPlugin.GrantItem(reward.itemType, ref rewards.items);
					break;
				}
			}
		}
		return rewards;
	}
	/// <summary>
	/// Uses up one charge of an inventory item. args must already be a Rewards.ConsumeItemRequest
	/// object, because it is read with an as-cast rather than from JSON. A request without an item
	/// replies with success false and an error. Otherwise the item is echoed in items and success
	/// is true.
	/// </summary>
	private object ConsumeItem(object args)
	{
        Rewards.ConsumeItemRequest request = args as Rewards.ConsumeItemRequest;
        LocalCloudScript.ConsumeItemResponse result = new LocalCloudScript.ConsumeItemResponse()
        {
            sku = request.item != null ? request.item.ItemId : string.Empty,
            items = new List<ServerInventoryItem>(),
            success = false,
            error = string.Empty
        };
        if (request.item == null)
        {
            result.error = "Couldn't consume item, bad request";
            return result;
        }
        result.sku = request.item.ItemId;
        result.items.Add(request.item);
        // An item with more than one use left is decremented in place, and listeners are told the
        // inventory changed. With one use or fewer it is revoked by instance id instead. Example:
        // 3 uses become 2, while 1 use removes the item.
        if (request.item.RemainingUses > 1)
        {
            request.item.RemainingUses--;
            EventManager.Cloud.OnServerInventoryUpdated();
        }
        else
            LocalClientPlugin.RevokeItem(request.item.ItemInstanceId);
        result.success = true;
        return result;
	}
	/// <summary>
	/// Buys a catalog item with in-game currency after applying the discounts whose sku matches the
	/// item id. It then grants the item and its bonuses the same way RealPurchasedItem does. args
	/// must be a Rewards.PurchaseItemRequest instance. On insufficient funds only discount is set,
	/// appliedCost stays 0 and nothing is granted.
	/// </summary>
	private object PurchaseItem(object args)
	{
        Rewards.PurchaseItemRequest request = args as Rewards.PurchaseItemRequest;
        float totalDiscount = 0.0f;
        int cost = 0;
        LocalCloudScript.PurchaseItemResponse result = new LocalCloudScript.PurchaseItemResponse()
        {
            sku = request.item.id,
            items = new List<ServerInventoryItem>(),
            bonuses = new Dictionary<string, int>(),
            discount = 0f,
            appliedCurrency = request.item.currency,
            appliedCost = 0
        };
        // Matching percentages add up, so discounts of 10 and 5 for the same sku give a total of
        // 15.
        for (int i = 0; i < request.discounts.Length; ++i)
        {
            Rewards.Discount discount = request.discounts[i];
            if (discount.sku == request.item.id)
                totalDiscount += discount.percentage;
        }
        result.discount = totalDiscount;
        // The discounted cost is rounded up. Example: 75 at 15 off is 75 × 0.85 = 63.75, charged
        // as 64.
        cost = Mathf.CeilToInt(request.item.cost * ((100f - totalDiscount) * 0.01f));

        // The funds check uses the discounted cost, so in the example above a balance of 64 is
        // enough.
        if (GameSave.GetCurrency(request.item.currency) < cost)
        {
            result.error = "Insuficient funds";
            return result;
        }
        GameSave.UseCurrency(request.item.currency, cost, "purchase item");
        result.appliedCost = cost;
        // The purchased item is granted before any gift bonuses, through the same by-ref list.
        LocalClientPlugin.GrantItem(request.item.id, ref result.items);
        for (int i = 0; i < request.bonuses.Length; ++i)
        {
            Rewards.Bonus reward = request.bonuses[i];
            switch (reward.rewardItem)
            {
                case "LS":
                case "TP":
                case "FD":
                    {
                        GameSave.GainCurrency(reward.rewardItem, reward.amount, request.item + "_purchase");
                        if (result.bonuses.ContainsKey(reward.rewardItem))
                            result.bonuses[reward.rewardItem] += reward.amount;
                        else
                            result.bonuses.Add(reward.rewardItem, reward.amount);
                        break;
                    }
                case "gift":
                    {
                        LocalClientPlugin.GrantItem(reward.itemType, ref result.items);
                        break;
                    }
            }
        }
        return result;
	}

	/// <summary>
	/// Parses a deep-link string of comma-separated commands. Each command is made of ^-separated
	/// tokens, and the first token names it. Only gift changes the save here; the other commands
	/// fill response fields or lists for the caller to act on. Unknown commands, or commands with
	/// too few tokens, are ignored. Example: gift^CN^50,rateme adds 50 CN and sets both itemgranted
	/// and rategame.
	/// </summary>
	private object Deeplinking(object args)
	{
        string str = args as string;
        List<Rewards.Bonus> bonus = new List<Rewards.Bonus>();
        List<Rewards.Discount> discount = new List<Rewards.Discount>();
        List<Rewards.UserProperty> userprop = new List<Rewards.UserProperty>();
        List<string> saleTriggers = new List<string>();
        List<Rewards.Bonus> gameGifts = new List<Rewards.Bonus>();

        // The arrays set here are empty copies. The lists keep filling during parsing and are
        // copied into the response again at the end.
        Rewards.DeepLinkingResponse res = new Rewards.DeepLinkingResponse()
        {
            deeplink = str,
            bonus = bonus.ToArray(),
            discount = discount.ToArray(),
            itemgranted = false,
            rategame = false,
            fbsignin = false,
            fbbonus = string.Empty,
            openstore = string.Empty,
            url = string.Empty,
            userprop = userprop.ToArray(),
            eventTrigger = string.Empty,
            saleTriggers = saleTriggers.ToArray(),
            gameGifts = gameGifts.ToArray(),
            purchase = string.Empty
        };

        string[] arr = str.Split(',');
        for (int i = 0; i < arr.Length; ++i)
        {
            string[] tokens = arr[i].Split('^');
            if (tokens.Length > 0)
            {
                switch (tokens[0])
                {
                    case "product": 
                        {
                            if (tokens.Length > 2)
                                bonus.Add(new Rewards.Bonus() { sku = tokens[1], bonus = tokens[2] });
                            break;
                        }
                    case "gamegift":
                        {
                            // Token positions shift with the count. With five to seven or more
                            // tokens, token 3 is itemSkill and token 4 is itemType. With exactly
                            // four tokens, token 3 becomes itemType. Tokens beyond index 6 are
                            // ignored.
                            if (tokens.Length > 6)
                                gameGifts.Add(new Rewards.Bonus() { sku = tokens[1], bonus = tokens[2], itemType = tokens[4], itemSkill = tokens[3], itemExtra1 = tokens[5], itemExtra2 = tokens[6] });
                            else if (tokens.Length > 5)
                                gameGifts.Add(new Rewards.Bonus() { sku = tokens[1], bonus = tokens[2], itemType = tokens[4], itemSkill = tokens[3], itemExtra1 = tokens[5]});
                            else if (tokens.Length > 4)
                                gameGifts.Add(new Rewards.Bonus() { sku = tokens[1], bonus = tokens[2], itemType = tokens[4], itemSkill = tokens[3] });
                            else if (tokens.Length > 3)
                                gameGifts.Add(new Rewards.Bonus() { sku = tokens[1], bonus = tokens[2], itemType = tokens[3] });
                            else if (tokens.Length > 2)
                                gameGifts.Add(new Rewards.Bonus() { sku = tokens[1], bonus = tokens[2] });
                            break;
                        }
                    case "gift": 
                        {
                            // Three or more tokens mean a currency gift: tokens[2] is parsed as
                            // the amount, giving 0 if it is not a number, and itemgranted is set.
                            // With exactly two tokens, tokens[1] is an item id, and itemgranted is
                            // set only if GrantItem returns non-null.
                            if (tokens.Length > 2)
                            {
                                int amount = 0;
                                int.TryParse(tokens[2], out amount);
                                GameSave.GainCurrency(tokens[1], amount, "deeplink");
                                res.itemgranted = true;
                            }
                            else if (tokens.Length > 1)
                            {
                                if (LocalClientPlugin.GrantItem(tokens[1]) != null)
                                    res.itemgranted = true;
                            }
                            break;
                        }
                    case "discount": 
                        {
                            if (tokens.Length > 2)
                                discount.Add(new Rewards.Discount() { sku = tokens[1], discount = tokens[2] });
                            break;
                        }
                    case "rateme": 
                        {
                            res.rategame = true;
                            break;
                        }
                    case "facebook": 
                        {
                            // Only the signin subcommand has an effect, and an optional third
                            // token becomes fbbonus.
                            if (tokens.Length > 1)
                            {
                                if (tokens[1] == "signin")
                                {
                                    if (tokens.Length > 2)
                                        res.fbbonus = tokens[2];
                                    res.fbsignin = true;
                                }
                            }
                            break;
                        }
                    // For single-valued fields (openstore, openlink, purchase and event), a later
                    // command of the same kind overwrites an earlier one.
                    case "openstore": 
                        {
                            if (tokens.Length > 1)
                                res.openstore = tokens[1];
                            break;
                        }
                    case "openlink": 
                        {
                            if (tokens.Length > 1)
                                res.url = tokens[1];
                            break;
                        }
                    case "userprop": 
                        {
                            if (tokens.Length > 2)
                                userprop.Add(new Rewards.UserProperty() { property = tokens[1], value = tokens[2] });
                            break;
                        }
                    // Each salkestart command appends a trigger, so one link can carry several.
                    case "salkestart": 
                        {
                            if (tokens.Length > 1)
                                saleTriggers.Add(tokens[1]);
                            break;
                        }
                    case "purchase":
                        {
                            if (tokens.Length > 1)
                                res.purchase = tokens[1];
                            break;
                        }
                    case "event":
                        {
                            if (tokens.Length > 1)
                                res.eventTrigger = tokens[1];
                            break;
                        }
                }
            }
        }
        // Without these copies the response would keep the empty arrays it was built with.
        res.bonus = bonus.ToArray();
        res.discount = discount.ToArray();
        res.userprop = userprop.ToArray();
        res.saleTriggers = saleTriggers.ToArray();
        res.gameGifts = gameGifts.ToArray();
		return res;
	}

	/// <summary>
	/// Same as DeleteVillage, but replies with 0, which the dispatcher sends as a raw int.
	/// </summary>
	private object DeleteVillageV2(object args)
	{
		LocalClientPlugin.DeleteSave();
		return 0;
	}

	private object DeleteInventory(object args)
	{
		// Clears the whole inventory in one step, notifies listeners and replies true.
		GameSave.Inventory.Clear();
		EventManager.Cloud.OnServerInventoryUpdated();
		return true;
	}

	private object RewardOfferwall(object args)
	{
		// Expects a JObject with currency and amount. The amount is added, and the reply carries
		// the resulting balance in OfferwallController's response shape.
		JObject request = (JObject)args;
		string currency = (string)request["currency"];
		GameSave.GainCurrency(currency, (int)request["amount"], "offerwall");
		return new OfferwallController.RewardOfferwallResponse() { VirtualCurrency = currency, Balance = GameSave.GetCurrency(currency) };
	}
}
