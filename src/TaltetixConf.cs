/*
 * Loads a JSON app configuration once into a static Hashtable and exposes typed read-only settings
 * from it. Init reads the given path or raw/conf, and every property reads through GetKey or
 * GetKeyAsInt, which return a fallback while nothing is loaded or the key is missing. Feature
 * switches compare integer values to 1. URL properties return raw strings, and two of them
 * substitute a language code for %s. TaltetixListener.Awake calls Init before any flag is read
 * there.
 */
using System;
using System.Collections;
using NorvaDex.Utils;
using NorvaDex;

public class TaltetixConf
{
    /// <summary>
    /// Stays null if ReadFile returns null or the decoded top level is not an object; every getter
    /// then returns its fallback.
    /// </summary>
    private static Hashtable conf = null;

    public static void Init(string confPath = null)
    {
        // Only the first successful load counts: later calls return early, even with another path.
        // A failed load leaves conf null, so a later call tries again.
        if (conf != null)
            return;
        string content = FileUtil.ReadFile(confPath == null ? "raw/conf" : confPath, null);
        if (content != null)
        {
            conf = MiniJSON.jsonDecode(content) as Hashtable;
        }
	
    }

    public static bool hasInit
    {
        get
        {
            return conf != null;
        }
    }

    private static T GetKey<T>(string key, T orElse)
    {
        if (conf != null && conf.ContainsKey(key))
        {
            // An unboxing cast, so T must match the decoded value's type exactly, for example
            // string for JSON strings.
            return (T)conf[key];
        }
        else
        {
            return orElse;
        }
    }

    private static int GetKeyAsInt(string key, int orElse)
    {
        if (conf != null && conf.ContainsKey(key))
        {
            // Convert.ToInt32 accepts whichever numeric type the decoder produced, so 1 and 1.0
            // both give 1.
            return Convert.ToInt32(conf[key]);
        }
        else
        {
            return orElse;
        }
    }
    public static int appId
    {
        get
        {
            return GetKeyAsInt("appid", 0);
        }
    } 

    /// <summary>
    /// Each switch is on only when its key equals 1; a missing key or any other number reads as
    /// off.
    /// </summary>
    public static bool isShowStartAd
    {
        get
        {
            return GetKeyAsInt("start", 0) == 1;
        }
    }
    public static bool isShowExitAd
    {
        get
        {
            return GetKeyAsInt("exit", 0) == 1;
        }
    }
    public static bool isShowPauseAd
    {
        get
        {
            return GetKeyAsInt("pause", 0) == 1;
        }
    }
    public static bool isShowBanner {
        get
        {
            return GetKeyAsInt("banner", 0) == 1;
        }
    }
    public static bool isPaymentOn
    {
        get
        {
            return GetKeyAsInt("payment", 0) == 1;
        }
    }
    public static bool isShowSplash
    {
        get
        {
            return GetKeyAsInt("splash", 0) == 1;
        }
    }
    public static bool voteOn
    {
        get
        {
            return GetKeyAsInt("vote", 0) == 1;
        }
    }
    public static string voteUrl
    {
        get
        {
            return GetKey<string>("voteurl", null);
        }
    }
    public static string voteUrlLocalize
    {
        get
        {
            String url = GetKey<string>("voteurl",null);
            if(url != null)
            {
                // %s becomes cn when the system language name starts with Chinese (Chinese,
                // ChineseSimplified, ChineseTraditional); otherwise it becomes us.
                url = url.Replace("%s", UnityEngine.Application.systemLanguage.ToString().StartsWith("Chinese") ? "cn": "us");
            }
            return url;
        }
    }
    public static bool moreOn
    {
        get
        {
            return GetKeyAsInt("more", 0) == 1;
        }
    }
    public static string moreUrl
    {
        get
        {
            String url = GetKey<string>("moreurl", null);
            if (url != null)
            {
                // Same test as voteUrlLocalize, but the codes are zh and en.
                url = url.Replace("%s", UnityEngine.Application.systemLanguage.ToString().StartsWith("Chinese") ? "zh" : "en");
            }
            return url;
        }
    }

    public static string rank_api_url
    {
        get
        {
            String url = GetKey<string>("rank_api_url", null);
            return url;
        }
    }

    public static string rank_url
    {
        get
        {
            String url = GetKey<string>("rank_url", null);
            return url;
        }
    }

    public static bool freecoin
    {
        get
        {
            return GetKeyAsInt("freecoin", 0) == 1;
        }
    }

    public static bool googleService
    {
        get { return GetKeyAsInt("has_gs", 0) == 1; }
    }
}
