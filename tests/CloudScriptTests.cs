using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The local cloud script's answers to the game's requests, and the offerwall crediting through it.
/// </summary>
public class CloudScriptTests : Harness
{
	/// <summary>
	/// "none" marks that no response came, unlike a null answer. Only a response named after the
	/// requested function is kept. The handler is removed so later requests are not captured.
	/// </summary>
	private static object Ask(string function, object args)
	{
		object answer = "none";
		Action<string, object> capture = (f, a) => { if (f == function) answer = a; };
		EventManager.Cloud.CloudScriptResponse += capture;
		EventManager.Cloud.OnCloudScriptRequest(function, args);
		EventManager.Cloud.CloudScriptResponse -= capture;
		return answer;
	}

	private static JObject AskJ(string function, object args)
	{
		return (JObject)Ask(function, args);
	}

	private static int Count(string id)
	{
		return GameSave.GetServerInventoryItemCount(id);
	}

	[Fact]
	public void GetTimeAnswersTheUtcNow()
	{
		StartGame();
		Assert.True(Math.Abs(((DateTime)AskJ("GetTime", null)["t"] - DateTime.UtcNow).TotalSeconds) < 5);
	}

	[Fact]
	public void ConfirmTransactionSpendsWhenEnoughElseRefusesWithTheBalance()
	{
		StartGame();
		GameSave.SetCurrency("LS", 10);
		JObject ok = AskJ("ConfirmTransaction", JObject.FromObject(new { currency = "LS", amount = 4 }));
		JObject no = AskJ("ConfirmTransaction", JObject.FromObject(new { currency = "LS", amount = 7 }));
		// 10 - 4 leaves 6. Asking for 7 is refused, the balance of 6 is reported and the balance
		// is left unchanged.
		Assert.Equal(new object[] { true, 6, false, 6, 6 }, new object[] { (bool)ok["success"], (int)ok["amount"], (bool)no["success"], (int)no["amount"], GameSave.GetCurrency("LS") });
	}

	[Fact]
	public void AdWatchedGrantsAdcRewardsButNotWhenCanceledOrBadCampaign()
	{
		StartGame();
		Dictionary<string, int> rewards = new Dictionary<string, int> { { "LS", 5 }, { "FD", 2 }, { "Hat", 1 } };
		// Rewards that name a currency are added to its balance, and the rest are granted as
		// items. A canceled ad or a campaign id without the ADC prefix grants nothing.
		JObject ok = AskJ("AdWatched", JObject.FromObject(new { campaign_id = "ADC12", rewards }));
		JObject canceled = AskJ("AdWatched", JObject.FromObject(new { campaign_id = "ADC12", rewards, ad_canceled = true }));
		JObject bad = AskJ("AdWatched", JObject.FromObject(new { campaign_id = "XYZ12", rewards }));
		Assert.Equal(new object[] { true, "Hat" }, new object[] { (bool)ok["success"], string.Join(",", ok["items"]) });
		Assert.Equal(new[] { 5, 2, 5, 2, 1 }, new[] { (int)ok["currencies"]["LS"], (int)ok["currencies"]["FD"], GameSave.GetCurrency("LS"), GameSave.GetCurrency("FD"), Count("Hat") });
		Assert.Equal(new object[] { false, "Ad Canceled", false, "Bad campaign id XYZ12" }, new object[] { (bool)canceled["success"], (string)canceled["error"], (bool)bad["success"], (string)bad["error"] });
	}

	[Fact]
	public void RevokeInventoryItemRemovesThatInstance()
	{
		StartGame();
		LocalClientPlugin.GrantItem("Hat");
		// Only the instance whose id is passed is revoked. The first Hat remains.
		Ask("RevokeInventoryItem", LocalClientPlugin.GrantItem("Hat").ItemInstanceId);
		Assert.Equal(1, Count("Hat"));
	}

	[Fact]
	public void ConsumeItemUsesUpThenRevokesOnLastUseAndRefusesABadRequest()
	{
		StartGame();
		ServerInventoryItem item = LocalClientPlugin.GrantItem("Potion");
		item.RemainingUses = 2;
		JObject first = AskJ("ConsumeItem", new Rewards.ConsumeItemRequest { item = item });
		// Two uses: the first leaves 1 use and keeps the item, the second revokes it. A request
		// without an item is refused.
		Assert.Equal(new object[] { true, "Potion", 1, 1 }, new object[] { (bool)first["success"], (string)first["sku"], item.RemainingUses, Count("Potion") });
		Assert.True((bool)AskJ("ConsumeItem", new Rewards.ConsumeItemRequest { item = item })["success"]);
		JObject bad = AskJ("ConsumeItem", new Rewards.ConsumeItemRequest());
		Assert.Equal(new object[] { 0, false, "Couldn't consume item, bad request" }, new object[] { Count("Potion"), (bool)bad["success"], (string)bad["error"] });
	}

	private static Rewards.Bonus[] Bonuses()
	{
		return new[] { new Rewards.Bonus { rewardItem = "FD", amount = 3 }, new Rewards.Bonus { rewardItem = "FD", amount = 2 }, new Rewards.Bonus { rewardItem = "gift", itemType = "Hat" } };
	}

	[Fact]
	public void PurchaseItemChargesTheDiscountedCostAddsBonusesAndGiftsUnlessFundsFallShort()
	{
		StartGame();
		GameSave.SetCurrency("LS", 100);
		Rewards.PurchaseItemRequest request = new Rewards.PurchaseItemRequest
		{
			item = new StoreItemDefinition { id = "Elf", cost = 50, currency = "LS" },
			bonuses = Bonuses(),
			discounts = new[] { new Rewards.Discount { sku = "Elf", percentage = 20 }, new Rewards.Discount { sku = "Elf", percentage = 10 }, new Rewards.Discount { sku = "Orc", percentage = 50 } }
		};
		JObject ok = AskJ("PurchaseItem", request);
		// Discounts for the same sku add up: 20 + 10 = 30% off 50 gives 35, and 100 - 35 = 65. The
		// Orc discount is ignored. Bonus FD is 3 + 2 = 5, and the gift adds a Hat.
		Assert.Equal(new object[] { 30f, 35, 65, 5, 5, 1, 1, "Elf,Hat" }, new object[] { (float)ok["discount"], (int)ok["appliedCost"], GameSave.GetCurrency("LS"), (int)ok["bonuses"]["FD"], GameSave.GetCurrency("FD"), Count("Elf"), Count("Hat"), string.Join(",", ok["items"].Select(i => (string)i["ItemId"])) });
		request.item.cost = 100;
		// Cost 100 less 30% is 70, more than the 65 left, so nothing is charged or granted.
		Assert.Equal("Insuficient funds", (string)AskJ("PurchaseItem", request)["error"]);
		Assert.Equal(new[] { 65, 1, 5 }, new[] { GameSave.GetCurrency("LS"), Count("Elf"), GameSave.GetCurrency("FD") });
	}

	[Fact]
	public void RealPurchasedItemAddsBonusesAndGrantsGifts()
	{
		StartGame();
		// No currency is charged here. Only the bonuses and the gift are applied.
		JObject ok = AskJ("RealPurchasedItem", JObject.FromObject(new Rewards.PurchaseItemRequest { item = new StoreItemDefinition { id = "Pack" }, bonuses = Bonuses() }));
		Assert.Equal(new object[] { "Pack", 5, 5, "Hat", 1 }, new object[] { (string)ok["sku"], (int)ok["bonuses"]["FD"], GameSave.GetCurrency("FD"), (string)ok["items"][0]["ItemId"], Count("Hat") });
	}

	[Fact]
	public void DeeplinkingReadsEveryTokenKind()
	{
		StartGame();
		// Tokens are separated by commas and fields by ^. Trailing gamegift fields are optional
		// and filled left to right, with "-" where absent below.
		JObject r = AskJ("Deeplinking", "product^P^B,gamegift^G^b,gamegift^G^b^T,gamegift^G^b^S^T,gamegift^G^b^S^T^E1,gamegift^G^b^S^T^E1^E2,gift^LS^7,gift^Hat,discount^D^20,rateme,facebook^signin^FB,openstore^bank,openlink^http://x,userprop^k^v,salkestart^ElfSale,purchase^Elf,event^E");
		Assert.Equal(new object[] { 7, 1, true, true, true, "FB", "bank", "http://x", "Elf", "E" }, new object[] { GameSave.GetCurrency("LS"), Count("Hat"), (bool)r["itemgranted"], (bool)r["rategame"], (bool)r["fbsignin"], (string)r["fbbonus"], (string)r["openstore"], (string)r["url"], (string)r["purchase"], (string)r["eventTrigger"] });
		Assert.Equal("P B D 20 k v ElfSale", string.Join(" ", (string)r["bonus"][0]["sku"], (string)r["bonus"][0]["bonus"], (string)r["discount"][0]["sku"], (string)r["discount"][0]["discount"], (string)r["userprop"][0]["property"], (string)r["userprop"][0]["value"], (string)r["saleTriggers"][0]));
		Assert.Equal("G b - - - -|G b - T - -|G b S T - -|G b S T E1 -|G b S T E1 E2", string.Join("|", r["gameGifts"].Select(g => string.Join(" ", new[] { "sku", "bonus", "itemSkill", "itemType", "itemExtra1", "itemExtra2" }.Select(k => (string)g[k] ?? "-")))));
	}

	[Fact]
	public void DeleteVillageAndV2ResetTheVillageAndDeleteInventoryEmptiesTheInventory()
	{
		StartGame();
		GameSave.SetCurrency("LS", 10);
		LocalClientPlugin.GrantItem("Hat");
		// Both reset forms clear currencies and inventory and raise ResetCount. They answer null
		// and 0 respectively.
		Assert.Null(Ask("DeleteVillage", null));
		Assert.Equal(new[] { 0, 0, 1 }, new[] { GameSave.GetCurrency("LS"), Count("Hat"), GameSave.ResetCount });
		Assert.Equal(0, Ask("DeleteVillageV2", null));
		Assert.Equal(2, GameSave.ResetCount);
		LocalClientPlugin.GrantItem("Hat");
		LocalClientPlugin.GrantItem("Elf");
		int updates = 0;
		Action count = () => ++updates;
		EventManager.Cloud.ServerInventoryUpdated += count;
		// Clearing the inventory raises ServerInventoryUpdated exactly once.
		Assert.Equal(true, Ask("DeleteInventory", null));
		EventManager.Cloud.ServerInventoryUpdated -= count;
		Assert.Equal(new[] { 0, 0, 1 }, new[] { Count("Hat"), Count("Elf"), updates });
	}

	[Fact]
	public void OfferwallAsksCreditsOnLoadFailsToShowKeepsAvailabilityAndCreditsThroughTheCloudScript()
	{
		StartGame();
		OfferwallController wall = OfferwallController.Instance;
		Assert.True(Logged("IronSource: getOfferwallCredits"));
		wall.Show();
		Assert.True(Logged("OfferwallController::OfferwallShowFailEvent"));
		IronSourceEvents.onOfferwallAvailable(true);
		Assert.True(wall.IsOfferwallReady);
		Dictionary<string, int> reported = null;
		Action<Dictionary<string, int>> capture = c => reported = c;
		EventManager.Cloud.CurrenciesResponse += capture;
		GameSave.SetCurrency("CN", 10);
		// Zero credits report no currencies. Five credits raise 10 to 15 and leave input unlocked.
		IronSourceEvents.onOfferwallAdCredited(new Dictionary<string, object> { { "credits", "0" }, { "totalCredits", "0" } });
		Assert.Null(reported);
		IronSourceEvents.onOfferwallAdCredited(new Dictionary<string, object> { { "credits", "5" }, { "totalCredits", "5" } });
		EventManager.Cloud.CurrenciesResponse -= capture;
		Assert.Equal(new object[] { 15, 15, false }, new object[] { GameSave.GetCurrency("CN"), reported["CN"], GameSystem.IsInputLocked() });
		// Two credits before the server answers: each answer's balance lands, in turn.
		UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<LocalCloudScript>());
		Host.Frame();
		IronSourceEvents.onOfferwallAdCredited(new Dictionary<string, object> { { "credits", "1" }, { "totalCredits", "6" } });
		IronSourceEvents.onOfferwallAdCredited(new Dictionary<string, object> { { "credits", "2" }, { "totalCredits", "8" } });
		// Each answer's balance replaces the stored one rather than adding to it: 16, then 18.
		EventManager.Cloud.OnCloudScriptResponse("RewardOfferwall", JObject.FromObject(new OfferwallController.RewardOfferwallResponse { VirtualCurrency = "CN", Balance = 16 }));
		EventManager.Cloud.OnCloudScriptResponse("RewardOfferwall", JObject.FromObject(new OfferwallController.RewardOfferwallResponse { VirtualCurrency = "CN", Balance = 18 }));
		Assert.Equal(new object[] { 18, false }, new object[] { GameSave.GetCurrency("CN"), GameSystem.IsInputLocked() });
	}
}
