/*
 * Static ad mediation layer: a remote XML config gives each ad network a percentage per ad type,
 * and networks are tried one by one in a randomly weighted order. StartSlotManager builds one slot
 * list per type index and starts DownloadConfig, which feeds ParseConfig. RequestAd fills a type's
 * slot with ordered entries, and CheckSlots must be called repeatedly to issue requests and poll
 * for availability. ShowAd, HideAd, IsAdAvailable and IsAdShown read and change the same entries.
 * Network calls go through AdNetworkAction, and the AdMob event handlers report loaded ads by
 * setting flags in adReqSlots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class AdsManager
{
    
    /// <summary>
    /// Values double as indexes into adSlots and lastRequest, so index 0 of those arrays has no ad
    /// type.
    /// </summary>
    public enum AdTypes
    {
        BANNER = 1,
        INTERSTITIAL = 2,
        OFFERWALL = 3,
        MOREGAMES = 4
    };
    
    public enum BannerPosition
    {
        TOP=1,
        BOTTOM=2
    };
    
    public enum AdAction
    {
        REUQEST = 1,
        ISADAVAILABLE = 2,
        SHOW = 3,
        HIDE = 4,
        DESTROY = 5
    };
    
    /// <summary>
    /// Maps AdTypes to a list of {percentage, network} entries built by ParseConfig; null means no
    /// usable config, which stops CheckSlots and RequestAd.
    /// </summary>
    static Hashtable adHash;
    /// <summary>
    /// One ArrayList per type index, each holding Hashtable entries with network, position, reqOn,
    /// recOn and, once shown, shown. reqOn is 0 before the request, the request time while pending,
    /// and minus that time after skipDelay; recOn is the time an ad was found ready, or 0.
    /// </summary>
    static ArrayList adSlots;
    static float lastCheck;
    /// <summary>
    /// Per type, the latest request time, used to space new requests by skipDelay.
    /// </summary>
    static float[] lastRequest;
    static float skipDelay = 1;
    public static bool adsActive = true;
    public static bool hasMoreGames = false;
    public static bool inGameBanner = false;
    /// <summary>
    /// Keys like "Admob_BANNER", set to true by network load events and reset to null before each
    /// request and when the ad is shown.
    /// </summary>
    static Hashtable adReqSlots = new Hashtable();
    
    /// <summary>
    /// Per network, the Currency attribute of its config node; for Admob it is a comma-separated
    /// list whose first item is the banner unit id and second the interstitial unit id.
    /// </summary>
    static Hashtable currencyHash = new Hashtable();
    /// <summary>
    /// Networks whose event handlers are already attached, so AddHandlers never subscribes twice.
    /// </summary>
    static Hashtable initialized = new Hashtable();
    public static bool bannerShown = false;
    static float interstitialDelay = 90f;
    public static float interstitialSpan = 0f;
    public static float lastInterstitialShown = 0f;
    public static int roomPlayers = 10;
    /// <summary>
    /// Every root attribute of the config as a flag, true only when its value is "true" in any
    /// case; keys from an earlier config stay until overwritten.
    /// </summary>
    static Dictionary<string, bool> adParams = new Dictionary<string, bool>();

    static bool once = true;
    /// <summary>
    /// Maps a network name to a fixed byte id; unknown names give 0.
    /// </summary>
    static byte GetNetworkId(string network)
    {
        byte nid = 0;
        switch (network)
        {
            case "Chartboost":
                nid = 2;
                break;
            case "Revmob":
                nid = 5;
                break;
            case "IAds":
                nid = 6;
                break;
            case "AddOneMoreNetwork":
                nid = 7;
                break;
            case "Admob":
                nid = 8;
                break;
        }
        return nid;
    }

    /// <summary>
    /// Fetches the config for a fixed app and platform and caches the raw text in PlayerPrefs; on a
    /// network error the last cached copy is parsed instead. If the fetch fails and nothing is
    /// cached, ParseConfig is not called and Manager gets no config callback.
    /// </summary>
    static IEnumerator DownloadConfig()
    {
        string platform = "android";
        string appName = "rodeo";
		
        WWW www = new WWW("https://mivalix.com/adconfig.aspx?app="+appName+"&platform="+platform);
        yield return www;

        if (www.error == null)
        {
            string data = www.text;
            PlayerPrefs.SetString("AdConfig", data);
            ParseConfig(data);
        }
        else
        {
            if (PlayerPrefs.GetString("AdConfig", string.Empty) != string.Empty)
            {
                ParseConfig(PlayerPrefs.GetString("AdConfig", string.Empty));
            }
        }

        www.Dispose();
    }

    /// <summary>
    /// Only the first call does anything. lastRequest starts at -20 so the first request of each
    /// type is not held back by skipDelay. Manager.me must exist, since it runs the download
    /// coroutine.
    /// </summary>
    public static void StartSlotManager()
    {
        if (once)
        {
            once = false;
            adSlots = new ArrayList(5);
            lastRequest = new float[5];
            for (int i = 0; i < 5; i++)
            {
                adSlots.Add(new ArrayList());
                lastRequest[i] = -20;
            }

            Manager.me.StartCoroutine(DownloadConfig());
        }
    }

    public static bool IsFeatureEnabled(string name)
    {
        if (adParams.ContainsKey(name))
        {
            return adParams[name];
        }

        return false;
    }
    
    /// <summary>
    /// Drives the waterfall and must be called regularly. It does work at most every half second,
    /// or on every call while timeScale is 0, since Time.time does not advance then.
    /// </summary>
    public static void CheckSlots()
    {
        if (adsActive && adHash != null)
        {
            if (Time.time - lastCheck > 0.5f || Time.timeScale==0)
            {
                try
                {
                    lastCheck = Time.time;
                    {
                        for (int i = 0; i < adSlots.Count; i++)
                        {
                            // Entries of a type are walked in their chosen order; once one has an
                            // ad ready (recOn set), later unrequested entries are not requested.
                            ArrayList thisSlot = (ArrayList)adSlots[i];
                            bool alreadyLoading = false;
                            for (int ti = 0; ti < thisSlot.Count; ti++)
                            {
                                Hashtable currentSlot = (Hashtable)thisSlot[ti];
                                string currentNetwork = (string)currentSlot["network"];
                                float reqAt = (float)currentSlot["reqOn"];
                                float recAt = (float)currentSlot["recOn"];

                                if (recAt == 0)
                                {
                                    if (reqAt == 0)
                                    {
                                        if (!alreadyLoading)
                                        {
                                            // Allows one new request per type per skipDelay.
                                            // Example with skipDelay 1: entry 0 is requested at
                                            // t=10; at t=11.2 it is negated below, and in the same
                                            // pass entry 1 is requested because 11.2 - 10 > 1.
                                            if (Time.time - lastRequest[i] > skipDelay)
                                            {
                                                reqAt = Time.time;
                                                currentSlot["reqOn"] = reqAt;
                                                lastRequest[i] = Mathf.Max(lastRequest[i], reqAt);
                                                adReqSlots[currentNetwork + "_" + (AdTypes)i] = null;
                                                BannerPosition bPosition = (BannerPosition)currentSlot["position"];
                                                AdNetworkAction((AdTypes)i, currentNetwork, AdAction.REUQEST, bPosition);
                                            }
                                        }
                                        // The loop stops at the first unrequested entry, so later
                                        // entries wait for a later pass.
                                        break;
                                    }
                                    else
                                    {
                                        if (reqAt > 0 && Time.time - reqAt > skipDelay)
                                        {
                                            // Negating marks the entry as timed out for ordering
                                            // but keeps its request time, so it can still be
                                            // polled; Mathf.Max with a negative value leaves
                                            // lastRequest unchanged.
                                            reqAt = -reqAt;
                                            currentSlot["reqOn"] = reqAt;
                                            lastRequest[i] = Mathf.Max(lastRequest[i], reqAt);
                                        }
                                        else if (reqAt != 0 && Time.time - Mathf.Abs(reqAt) < 6f)
                                        {
                                            // Polling covers any request under 6 seconds old,
                                            // timed out or not, so a slow network can still win;
                                            // recOn becomes the current time when AdNetworkAction
                                            // reports an ad ready.
                                            lastRequest[i] = Mathf.Max(lastRequest[i], reqAt);
                                            currentSlot["recOn"] = IsNetworkAvailable((AdTypes)i, currentNetwork);
                                        }
                                    }
                                }
                                else
                                {
                                    alreadyLoading = true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure, such as a malformed entry, drops every queued entry and every
                    // loaded flag, so each type needs a new RequestAd.
                    for (int ti = 0; ti < adSlots.Count; ti++)
                    {
                        ((ArrayList)adSlots[ti]).Clear();
                    }
                    adReqSlots.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Replaces the ad setup from config XML. Root attributes hold global switches and timings.
    /// Each child element not starting with '_' names a network and has a Pubid, plus optional
    /// Sign, Currency and one integer percentage per ad type. Success calls Manager.me.ConfigLoaded
    /// even when ads are disabled; a parse error nulls adHash and calls Manager.me.ConfigRead, as
    /// does empty input.
    /// </summary>
    public static void ParseConfig(string data)
    {
        if (data != string.Empty)
        {
            try
            {
                hasMoreGames = false;
                inGameBanner = false;
                string[] adTypeNames = new string[] { "Banner", "Interstitial", "Offerwall", "Moregames" };
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(data);

                adHash = new Hashtable();
                adsActive = true;
                XmlAttribute attr;

                for (int i = 0; i < doc.DocumentElement.Attributes.Count; i++)
                {
                    attr = doc.DocumentElement.Attributes[i];
                    adParams[attr.Name] = attr.Value.ToLower() == "true";
                }

                attr = doc.DocumentElement.Attributes["Enabled"];
                if (attr != null)
                {
                    if (attr.Value.ToLower() == "false")
                    {
                        adsActive = false;
                    }
                }

                if (adsActive)
                {
                    attr = doc.DocumentElement.Attributes["InGameBanner"];
                    if (attr != null)
                    {
                        if (attr.Value.ToLower() == "true")
                        {
                            inGameBanner = true;
                        }
                    }
                    attr = doc.DocumentElement.Attributes["Delay"];
                    if (attr != null)
                    {
                        // Invariant culture, so values like "1.5" parse the same under any device
                        // locale.
                        skipDelay = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    attr = doc.DocumentElement.Attributes["InterstitialDelay"];
                    if (attr != null)
                    {
                        interstitialDelay = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    attr = doc.DocumentElement.Attributes["InterstitialSpan"];
                    if (attr != null)
                    {
                        interstitialSpan = float.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    attr = doc.DocumentElement.Attributes["RoomPlayers"];
                    if (attr != null)
                    {
                        roomPlayers = int.Parse(attr.Value);
                    }

                    for (int i = 0; i < doc.DocumentElement.ChildNodes.Count; i++)
                    {
                        XmlNode node = doc.DocumentElement.ChildNodes[i];
                        // Text and comment nodes are skipped, and a leading underscore leaves a
                        // network out without removing it from the file.
                        if (node.NodeType == XmlNodeType.Element && !node.Name.StartsWith("_"))
                        {
                            // A node without Pubid throws, which discards the whole config through
                            // the catch below.
                            string publisherId = node.Attributes["Pubid"].Value;
                            string signature = null;
                            attr = node.Attributes["Sign"];
                            if (attr != null)
                            {
                                signature = attr.Value;
                            }

                            attr = node.Attributes["Currency"];
                            if (attr != null)
                            {
                                currencyHash[node.Name] = attr.Value;
                            }
                            int totalPercentage = 0;
                            for (int ti = 0; ti < adTypeNames.Length; ti++)
                            {
                                string adTypeName = adTypeNames[ti];
                                attr = node.Attributes[adTypeName];
                                if (attr != null)
                                {
                                    // The list for a type is created even when the percentage is
                                    // 0, so adHash can hold an empty list for a type.
                                    ArrayList alNetwork = (ArrayList)adHash[GetAdType(attr.Name)];
                                    if (alNetwork == null)
                                    {
                                        alNetwork = new ArrayList();
                                        adHash[GetAdType(attr.Name)] = alNetwork;
                                    }
                                    int percentage = int.Parse(attr.Value);
                                    // Only positive shares become candidates; a network with no
                                    // positive share is never initialised.
                                    if (percentage > 0)
                                    {
                                        totalPercentage += percentage;
                                        Hashtable entry = new Hashtable();
                                        entry["percentage"] = percentage;
                                        entry["network"] = node.Name;
                                        alNetwork.Add(entry);

                                        // Index 3 is Moregames in adTypeNames.
                                        if (ti == 3)
                                        {
                                            hasMoreGames = true;
                                        }
                                    }
                                    
                                }
                            }
                            if (totalPercentage > 0)
                            {
                                InitNetwork(node.Name, publisherId, signature);
                            }
                        }
                    }
                }
                Manager.me.ConfigLoaded();
            }
            catch
            {
                adHash = null;
                Manager.me.ConfigRead();
            }
        }
        else
        {
            Manager.me.ConfigRead();
        }
    }

    private static AdTypes GetAdType(string name)
    {
        // Unknown names fall back to INTERSTITIAL.
        AdTypes adType = AdTypes.INTERSTITIAL;
        switch (name)
        {
            case "Banner":
                adType = AdTypes.BANNER;
                break;
            case "Interstitial":
                adType = AdTypes.INTERSTITIAL;
                break;
            case "Offerwall":
                adType = AdTypes.OFFERWALL;
                break;
            case "Moregames":
                adType = AdTypes.MOREGAMES;
                break;
        }
        return adType;
    }

    /// <summary>
    /// Attaches event handlers for any network, but only Admob gets an init call; failures are
    /// swallowed.
    /// </summary>
    public static void InitNetwork(string network, string publisherId, string signature)
    {
        try
        {
            AddHandlers(network);
            switch (network)
            {
                case "Admob":
                    AdMob.init(publisherId, publisherId);
                    break;
            }
        }
        catch
        {
        }
    }

    public static void AddHandlers(string network)
    {
        try
        {
            // Nothing is attached while ads are disabled; a later call made once ads are active
            // can still attach the network.
            if (adsActive && initialized[network] == null)
            {
                initialized[network] = true;
                switch (network)
                {
                    case "IAds":
                        break;
                    case "AddOneMore":
                        break;
                    case "Admob":
                        AdMob.receivedAdEvent += AdmobAdEvent;
                        AdMob.interstitialReceivedAdEvent += AdmobInterstitialReceivedAdEvent;
                        break;
                }
            }
        }
        catch
        {
        }
    }

    public static void DeInitNetworks()
    {
        try
        {
            if (adsActive)
            {
            }
        }
        catch
        {
        }
    }

    public static void PauseNetworks()
    {
        try
        {
            if (adsActive)
            {
            }
        }
        catch
        {
        }
    }

    public static void ResumeNetworks()
    {
        try
        {
            if (adsActive)
            {
            }
        }
        catch
        {
        }
    }

    public static void CancelAllRequests()
    {
        try
        {
            if (adsActive)
            {
                // Entries that were requested or have an ad are hidden and destroyed on their
                // network, then every slot is emptied.
                for (int i = 0; i < adSlots.Count; i++)
                {
                    ArrayList thisSlot = (ArrayList)adSlots[i];
                    for (int ti = 0; ti < thisSlot.Count; ti++)
                    {
                        Hashtable currentSlot = (Hashtable)thisSlot[ti];
                        if ((float)currentSlot["reqOn"] > 0 || (float)currentSlot["recOn"] > 0)
                        {
                            AdNetworkAction((AdTypes)i, (string)currentSlot["network"], AdAction.HIDE);
                            AdNetworkAction((AdTypes)i, (string)currentSlot["network"], AdAction.DESTROY);
                        }
                    }
                    thisSlot.Clear();
                }
            }
        }
        catch
        {

        }
    }

    public static void RequestAd(AdTypes type)
    {
        RequestAd(type, BannerPosition.TOP);
    }
    
    /// <summary>
    /// Builds a fresh request order for a type. It skips this if an interstitial was shown within
    /// interstitialDelay seconds, or if the slot already holds a received, unshown ad. The order is
    /// a weighted random draw without replacement from the type's config entries; CheckSlots does
    /// the actual requesting.
    /// </summary>
    public static void RequestAd(AdTypes type, BannerPosition position)
    {
        try
        {
            bool alreadyLoading = false;
            if (type == AdTypes.INTERSTITIAL && Time.time < lastInterstitialShown+interstitialDelay)
            {
                alreadyLoading = true;
            }

            if (!alreadyLoading)
            {
                ArrayList thisSlot = (ArrayList)adSlots[(int)type];
                for (int i = 0; i < thisSlot.Count; i++)
                {
                    Hashtable currentSlot = (Hashtable)thisSlot[i];
                    if ((float)currentSlot["recOn"] > 0 && currentSlot["shown"]==null)
                    {
                        alreadyLoading = true;
                    }
                }
            }

            if (adsActive && adHash != null && !alreadyLoading)
            {
                ArrayList candidates = adHash[type] == null ? null : (ArrayList)((ArrayList)adHash[type]).Clone();
                ArrayList thisSlot = (ArrayList)adSlots[(int)type];
                // Any previous order for this type is discarded, including entries still waiting
                // on a request.
                thisSlot.Clear();
                int percentageLeft = 100;
                int curTry = 0;
                if (candidates != null)
                {
                    while (candidates.Count > 0 && curTry<10)
                    {
                        // Each pass draws only within the share not yet taken.
                        int rnd = Random.Range(0, percentageLeft);
                        int rangeStart = 0;
                        for (int i = 0; i < candidates.Count; i++)
                        {
                            Hashtable candidate = (Hashtable)candidates[i];
                            int p = (int)candidate["percentage"];
                            int pb = p;
                            // The last remaining candidate's range stretches to 100, so shares
                            // totalling under 100 never miss. Example: A 60, B 40; a draw of 70
                            // skips A's range 0-59 and hits B's 60-99, so B goes first. Then
                            // percentageLeft is 60, A is the only candidate with range 0-99, and
                            // the order is B, A.
                            if(i==candidates.Count-1 && p>0){
                                p = 100-rangeStart;
                            }
                            if (rnd >= rangeStart && rnd < (rangeStart + p))
                            {
                                string network = (string)candidate["network"];
                                Hashtable slot = new Hashtable();
                                slot["network"] = network;
                                slot["position"] = position;
                                slot["reqOn"] = 0f;
                                slot["recOn"] = 0f;
                                thisSlot.Add(slot);
                                candidates.RemoveAt(i);
                                percentageLeft -= pb;
                                break;
                            }
                            rangeStart += pb;
                        }
                        // At most 10 passes, so a draw that matches no range cannot loop forever.
                        curTry++;
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Gives the value stored in recOn: the current time when the network reports an ad ready,
    /// otherwise 0.
    /// </summary>
    static float IsNetworkAvailable(AdTypes type, string network)
    {
        return (AdNetworkAction(type, network, AdAction.ISADAVAILABLE)) ? Time.time : 0f;
    }
    
    static bool AdNetworkAction(AdTypes type, string network, AdAction action)
    {
        return AdNetworkAction(type, network, action, BannerPosition.TOP);
    }

    /// <summary>
    /// Only Admob is handled; any other network name returns false and makes no call. The Admob
    /// unit ids come from its Currency value, so a missing or short value throws and is swallowed,
    /// also returning false.
    /// </summary>
    static bool AdNetworkAction(AdTypes type, string network, AdAction action, BannerPosition position)
    {
        bool returnValue = false;
        try
        {
            switch (network)
            {
                case "Admob":
                    string[] unitIds = ((string)currencyHash[network]).Split(new string[] { "," }, System.StringSplitOptions.None);
                    if (type == AdTypes.BANNER)
                    {
                        switch (action)
                        {
                            case AdAction.REUQEST:
                                AdMob.createBanner(unitIds[0], unitIds[0], AdMobBanner.SmartBannerPortrait, position == BannerPosition.BOTTOM ? AdMobLocation.BottomCenter : AdMobLocation.TopCenter);
                                break;
                            case AdAction.ISADAVAILABLE:
                                // Availability is the flag set by the Admob load events, not a
                                // query to the network.
                                returnValue = (adReqSlots[network + "_" + type] != null);
                                break;
                            case AdAction.SHOW:
                                break;
                            case AdAction.HIDE:
                                AdMob.destroyBanner();
                                bannerShown = false;
                                break;
                            case AdAction.DESTROY:
                                AdMob.destroyBanner();
                                bannerShown = false;
                                break;
                        }
                    }
                    else if (type == AdTypes.INTERSTITIAL)
                    {
                        switch (action)
                        {
                            case AdAction.REUQEST:
                                AdMob.requestInterstital(unitIds[1], unitIds[1]);
                                break;
                            case AdAction.ISADAVAILABLE:
                                returnValue = (adReqSlots[network + "_" + type] != null);
                                break;
                            case AdAction.SHOW:
                                AdMob.displayInterstital();
                                break;
                        }
                    }
                    break;
            }
        }
        catch
        {
        }
        return returnValue;
    }

    /// <summary>
    /// True when some entry of the type has an ad received and not yet shown; false when ads are
    /// off or the slot manager has not started.
    /// </summary>
    public static bool IsAdAvailable(AdTypes type)
    {
        bool returnValue = false;
        try
        {
            if (adsActive)
            {
                ArrayList thisSlot = (ArrayList)adSlots[(int)type];
                for (int i = 0; i < thisSlot.Count; i++)
                {
                    Hashtable currentSlot = (Hashtable)thisSlot[i];
                    if ((float)currentSlot["recOn"] > 0 && currentSlot["shown"]==null)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
        }
        catch
        {
        }
        return returnValue;
    }

    /// <summary>
    /// Creates a bottom banner directly from the Admob banner unit id, outside the slot entries and
    /// without setting bannerShown; it throws if no Admob Currency value has been parsed.
    /// </summary>
    public static void CreateBanner()
    {
		string[] unitIds = ((string)currencyHash["Admob"]).Split(new string[] { "," }, System.StringSplitOptions.None);
		AdMob.createBanner(unitIds[0], unitIds[0], AdMobBanner.SmartBannerPortrait, AdMobLocation.BottomCenter);
	}
	
	
	public static void DestroyBanner()
	{
        AdMob.destroyBanner();
    }

    public static void ShowAd(AdTypes type)
    {
		ShowAd (type, BannerPosition.TOP);
    }

    /// <summary>
    /// Shows the first received, unshown entry. Every entry of the slot is then marked shown, so
    /// IsAdAvailable turns false and RequestAd can build a new order; the network's loaded flag is
    /// cleared so a new load event is needed.
    /// </summary>
    public static bool ShowAd(AdTypes type, BannerPosition position)
    {
        bool returnValue = false;
        try
        {
            if (adsActive)
            {
                ArrayList thisSlot = (ArrayList)adSlots[(int)type];
                for (int i = 0; i < thisSlot.Count; i++)
                {
                    Hashtable currentSlot = (Hashtable)thisSlot[i];
                    if (currentSlot["shown"] == null && (float)currentSlot["recOn"] > 0)
                    {
                        if (type == AdTypes.INTERSTITIAL)
                        {
                            // Starts the interstitialDelay window checked by RequestAd.
                            lastInterstitialShown = Time.time;
                        }
                        string network = (string)currentSlot["network"];
                        adReqSlots[network + "_" + type] = null;
                        for (int ti = 0; ti < thisSlot.Count; ti++)
                        {
                            Hashtable next = (Hashtable)thisSlot[ti];
                            next["shown"] = true;
                        }
                        AdNetworkAction(type, network, AdAction.SHOW, position);
                        returnValue = true;
                        break;
                    }
                }
            }
        }
        catch
        {
        }
        return returnValue;
    }

    /// <summary>
    /// Hides entries that were shown and then empties the slot either way; returns true only if
    /// something shown was hidden.
    /// </summary>
    public static bool HideAd(AdTypes type)
    {
        bool returnValue = false;
        try
        {
            if (adsActive)
            {
                ArrayList thisSlot = (ArrayList)adSlots[(int)type];
                for (int i = 0; i < thisSlot.Count; i++)
                {
                    Hashtable currentSlot = (Hashtable)thisSlot[i];
                    if (currentSlot["shown"] != null)
                    {
                        AdNetworkAction(type, (string)currentSlot["network"], AdAction.HIDE);
                        returnValue = true;
                    }
                }
                thisSlot.Clear();
            }
        }
        catch
        {
        }
        return returnValue;
    }

    public static bool IsAdShown(AdTypes type)
    {
        bool returnValue = false;
        try
        {
            if (adsActive)
            {
                ArrayList thisSlot = (ArrayList)adSlots[(int)type];
                for (int i = 0; i < thisSlot.Count; i++)
                {
                    Hashtable currentSlot = (Hashtable)thisSlot[i];
                    if (currentSlot["shown"] != null)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
        }
        catch
        {
        }
        return returnValue;
    }

    /// <summary>
    /// Admob event for a loaded banner: marks it ready for CheckSlots polling and sets bannerShown.
    /// </summary>
    static void AdmobAdEvent()
    {
        adReqSlots["Admob_"+AdTypes.BANNER] = true;
        bannerShown = true;
    }

    static void AdmobInterstitialReceivedAdEvent()
    {
        adReqSlots["Admob_" + AdTypes.INTERSTITIAL] = true;
    }
}
