using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TinyDictionary;
using UnityEngine;
using Xunit;
using static GameSwrveBridge;
using G = LavastoneGenerator.GeneratorType;

/// <summary>Ad definitions from assets or base_url, per-platform objects, the A/B defaults.</summary>
public class AdDefinitionTests : Harness
{
	private static GasImplementation Gas(params object[] fields) => Prefab<GasImplementation>(fields);

	[Fact]
	public void AdDefinitionsWaitForLoginThenComeFromAssetsWithCampaignsEmptyWhenNotFetched()
	{
		GasImplementation both = Gas("networkAsset", new TextAsset("N"), "campaignAsset", new TextAsset("C"), "m_dontFetchCampaign", true);
		GasImplementation off = Gas("networkAsset", new TextAsset("M"), "m_dontFetchCampaign", true);
		// Two frames before StartGame still leave networks unset.
		Host.Frame(2);
		Assert.Null(Get<string>(both, "networks"));
		StartGame();
		Host.Frame();
		// Asset texts come through unchanged. With no campaign asset and fetching off, campaigns
		// become the empty JSON array rather than null.
		Assert.Equal(new[] { "N", "C", "M", "[]" }, new[] { Get<string>(both, "networks"), Get<string>(both, "campaigns"), Get<string>(off, "networks"), Get<string>(off, "campaigns") });
	}

	[Fact]
	public void AdDefinitionsAreFetchedFromBaseUrlAndAFailedFetchShowsTheLocalizedAlert()
	{
		// Port 0 lets the system pick a free port. The listener stops at once so that HttpListener
		// can take that port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		HttpListener http = new HttpListener();
		http.Prefixes.Add(url + "/");
		http.Start();
		new Thread(() =>
		{
			try
			{
				// GetContext throws once http.Close runs, and the empty catch then ends the
				// thread.
				for (HttpListenerContext c; (c = http.GetContext()) != null; c.Response.Close())
				{
					// Only the networks file with a t query parameter gets 200. Any other request,
					// such as one for campaigns, gets 404, still with the body N.
					c.Response.StatusCode = c.Request.Url.AbsolutePath == "/AdNetworkDefinitions.txt" && c.Request.QueryString["t"] != null ? 200 : 404;
					c.Response.OutputStream.Write(new[] { (byte)'N' });
				}
			}
			catch
			{
			}
		}) { IsBackground = true }.Start();
		List<AlertQueue> queue = (List<AlertQueue>)typeof(AlertPop).GetField("s_queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// Alerts left by earlier tests are dropped so that Assert.Single sees only this fetch's
		// failure.
		queue.Clear();
		StartGame();
		GasImplementation gas = Gas("base_url", url);
		// This polls for at most 500 frames with 10 ms sleeps, about five seconds, until an alert
		// is queued and networks is set.
		for (int i = 0; i < 500 && (queue.Count == 0 || Get<string>(gas, "networks") == null); i++)
		{
			Host.Frame();
			Thread.Sleep(10);
		}
		http.Close();
		Assert.Equal("N", Get<string>(gas, "networks"));
		// The failed fetch leaves campaigns null, unlike the empty array of the not-fetched case.
		Assert.Null(Get<string>(gas, "campaigns"));
		AlertQueue alert = Assert.Single(queue);
		Assert.Equal(new[] { "gasLoad", "Connection problem", "Could not get the ad definitions: 404 Not Found" }, new[] { alert.id, alert.title, alert.message });
	}

	[Fact]
	public void PlatformObjectIsTheFirstEntrySharingAFlagElseTheDefault()
	{
		GameObject a = new GameObject(), b = new GameObject(), c = new GameObject(), d = new GameObject();
		PlatformGameObject map = new PlatformGameObject();
		Set(map, "m_pairs", new List<PlatformGameObjectPair> { new() { key = (PlatformEnumFlags)2, value = a }, new() { key = (PlatformEnumFlags)3, value = b }, new() { key = PlatformEnumFlags.Windows, value = c } });
		PlatformGameObject copy = new PlatformGameObject(map);
		Assert.Equal(PlatformEnumFlags.Windows, PlatformGameObject.GetCurrentPlatform());
		// With Windows current, the lookup gives b, keyed 3, rather than a, keyed 2: the first
		// entry whose key shares a bit with Windows wins.
		Assert.Same(b, map.GetForPlatform(PlatformGameObject.GetCurrentPlatform()));
		Assert.Same(a, copy.GetForPlatform((PlatformEnumFlags)2));
		// Key 4 shares no bit with any entry, so the given default d comes back, as it does from
		// an empty map.
		Assert.Same(d, map.GetForPlatform((PlatformEnumFlags)4, d));
		Assert.Same(d, new PlatformGameObject().GetForPlatform(PlatformEnumFlags.Windows, d));
	}

	[Fact]
	public void AbResourcesHoldTheirDefaultsAndExistsFollowsTheBridgeInTheScene()
	{
		Assert.Equal(new object[] { "lemurGone1Day", false, "com.alterel.vvo2.wheelspin", false, false, "SaleStarterPack1" }, new object[] { craftAdRes.eventName, craftAdRes.spenders, necklaceCostRes.itemID, techMenuRes.isInit, techMenuRes.isAvailable, starterpackRes.starterpackId });
		LavastoneGeneratorControlResource lava = lavastoneGenRes;
		Assert.Equal(new[] { 25, 10, 10, 60, 30, 7 }, new[] { lava.rewardPerDay[G.Big], lava.rewardPerDay[G.Medium], lava.rewardPerDay[G.Small], lava.rewardTime[G.Big], lava.rewardTime[G.Medium], lava.rewardTime[G.Small] });
		Assert.Equal(new[] { "", "", "" }, new[] { lava.iap[G.Big], lava.iap[G.Medium], lava.iap[G.Small] });
		Assert.False(Exists());
		GameObject bridge = new GameObject("Bridge", typeof(GameSwrveBridge));
		Assert.True(Exists());
		// Destroy only queues the object, so Exists stays true until Host.Frame ends the frame.
		Object.Destroy(bridge);
		Host.Frame();
		Assert.False(Exists());
	}
}
