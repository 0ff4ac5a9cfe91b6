/*
 * Holds default settings for several game features in static, publicly writable resource objects,
 * and tracks whether this component has woken up. Each static resource object is created once with
 * the class and shared by every caller. The shown code only sets their starting values, so readers
 * see these defaults until other code assigns to the fields. The component stores itself in a
 * static field on Awake, and Exists reports whether that field is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using Json = Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Object = UnityEngine.Object;
using JsonDictionary = System.Collections.Generic.Dictionary<string, object>;

public class GameSwrveBridge : MonoBehaviour
{
	/// <summary>
	/// Holds the most recent instance whose Awake ran, so a later instance replaces an earlier one.
	/// </summary>
	private static GameSwrveBridge s_instance = null;

	// swrve ab-tests resources
	[System.Serializable]
	public class CampaignResources
	{
        /// <summary>
        /// Both dictionaries start null rather than empty, so code that reads them must check for
        /// null before looking up keys.
        /// </summary>
        public Dictionary<string, float> rewards = null;
        public Dictionary<string, int> events = null;

        /// <summary>
        /// Every number in this class starts at -1 and groupId starts empty, so a default instance
        /// can be told apart from one holding zero or positive values.
        /// </summary>
        public int sessionFrequency = -1;
        public int dailyFrequency = -1;
        public float timeBetween = -1f;
        public float timeBefore = -1f;

        public string groupId = string.Empty;
        public float groupWeight = -1f;
        public float groupTime = -1f;
	}

    [System.Serializable]
    public class AdControlResources
    {
        /// <summary>
        /// All four limits start at -1, like the numeric fields of CampaignResources.
        /// </summary>
        public int maxRewardedVideoSessionFrequency = -1;
        public int maxRewardedVideoDailyFrequency = -1;
        public int maxStaticInterstitialsSessionFrequency = -1;
        public int maxStaticInterstitialsDailyFrequency = -1;
    }

    public class CraftingAdControlResource
    {
        public string eventName = "lemurGone1Day";
        public bool spenders = false;
    }
    public static CraftingAdControlResource craftAdRes = new CraftingAdControlResource();

    public class NecklaceCostResource
    {
        public string itemID = "com.alterel.vvo2.wheelspin";
    }
    public static NecklaceCostResource necklaceCostRes = new NecklaceCostResource();

    public class TechMenuControlResource
    {
        public bool isInit = false;
        public bool isAvailable = false;
        /// <summary>
        /// Each resource object gets its own TechSet instances, so these fields are never null on a
        /// default instance.
        /// </summary>
        public TechSet lavaTechCosts = new TechSet();    
        public TechSet tpTechCosts = new TechSet();    
    }
    public static TechMenuControlResource techMenuRes = new TechMenuControlResource();

    public class FlyingSquirrelControlResource
    {
        public bool isInit = false;
        public bool faceVisible = false;        
        public string firstSquirrel = string.Empty;
        public string secondSquirrel = string.Empty;
        public string thirdSquirrel = string.Empty;
        public string fourthSquirrel = string.Empty;        
    }
    public static FlyingSquirrelControlResource squirrelRes = new FlyingSquirrelControlResource();

    public class LavastoneGeneratorControlResource
    {
        public bool isInit = false;
        public bool enableAll = false;
        /// <summary>
        /// All three dictionaries have entries for Big, Medium and Small. Lookups by those types
        /// therefore succeed on a default instance, and every iap value is an empty string.
        /// </summary>
        public Dictionary<LavastoneGenerator.GeneratorType, int> rewardPerDay = new Dictionary<LavastoneGenerator.GeneratorType, int> { { LavastoneGenerator.GeneratorType.Big, 25 }, { LavastoneGenerator.GeneratorType.Medium, 10 }, { LavastoneGenerator.GeneratorType.Small, 10 } };
        public Dictionary<LavastoneGenerator.GeneratorType, int> rewardTime = new Dictionary<LavastoneGenerator.GeneratorType, int> { { LavastoneGenerator.GeneratorType.Big, 60 }, { LavastoneGenerator.GeneratorType.Medium, 30 }, { LavastoneGenerator.GeneratorType.Small, 7 } };
        public Dictionary<LavastoneGenerator.GeneratorType, string> iap = new Dictionary<LavastoneGenerator.GeneratorType, string> { { LavastoneGenerator.GeneratorType.Big, string.Empty }, { LavastoneGenerator.GeneratorType.Medium, string.Empty }, { LavastoneGenerator.GeneratorType.Small, string.Empty } };
    }
    public static LavastoneGeneratorControlResource lavastoneGenRes = new LavastoneGeneratorControlResource();

    public class StarterPackControlResource
    {
        public bool isInit = false;
        public string starterpackId = "SaleStarterPack1";
    }
    public static StarterPackControlResource starterpackRes = new StarterPackControlResource();

    public class ClothingStoreControlResource
    {
        public bool isInit = false;
        public string variantBundle = string.Empty;
    }
    public static ClothingStoreControlResource clothingRes = new ClothingStoreControlResource();

    public class AdIconControlResource
    {
        public bool isInit = false;
        public string mainIcon = string.Empty;
    }
    public static AdIconControlResource adIconRes = new AdIconControlResource();

    private void Awake()
    {
        // Until Awake runs, s_instance stays null and Exists returns false.
        s_instance = this;
    }

    public static bool Exists()
    {
        // This uses Unity's overloaded equality, so Exists also returns false once the stored
        // object has been destroyed.
        return s_instance != null;
    }

}
