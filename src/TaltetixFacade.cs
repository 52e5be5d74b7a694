/*
 * Wraps an Android Java class behind a lazily created singleton. It forwards ads, lifecycle,
 * dialogs, billing, Google game services, sharing, ranking and analytics calls to that class's
 * static methods. Init resolves the class and hands it the current Unity activity; if Init throws
 * or never runs, _class stays null, and each method then does nothing or returns a fixed fallback.
 * Asynchronous results come back through TaltetixListener events: LoadAchievements, LoadFromCloud,
 * SignIn and SignOut attach one-shot handlers before making their Java call.
 */
using UnityEngine;
using System.Collections;
using System;

using NorvaDex.Utils;
using NorvaDex;



public sealed class TaltetixFacade{


    
    private TaltetixFacade() { }
    /// <summary>
    /// Created on the first Instance read and kept for the rest of the process; the private
    /// constructor makes this the only instance.
    /// </summary>
    private static TaltetixFacade _instance = null;
    public static TaltetixFacade Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TaltetixFacade();
            }
            return _instance; 
        }
    }
    

    /// <summary>
    /// Handle to the Java bridge class. It is null until Init succeeds and is reset to null if Init
    /// throws; every method checks it first.
    /// </summary>
    AndroidJavaClass _class;

    public void Init()
    {
        try
        {
            // If creating the class or the Java Init call throws, the catch logs the stack trace
            // and clears _class, so every later call falls back.
            _class = new AndroidJavaClass("com.hlsdk.TaltetixFacade4Unity");
            if (_class != null)
            {
                // The using blocks dispose the Java references to UnityPlayer and its current
                // activity once Init has received the activity.
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        _class.CallStatic("Init", activity);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.StackTrace);
            _class = null;
        }
	}

    public bool IsMusicOn()
    {
        // Without the bridge, music is reported as on.
        if (_class != null)
        {
            Debug.Log("_class not null, get music value now");
            return _class.CallStatic<bool>("IsMusicOn");
        }
        else
        {
            Debug.Log("_class is null, music value return true");
            return true;
        }
	}

    /*
     * ADPoint:
     * 
     * 开始游戏时广告：gamestart
     * 暂停游戏时广告：gamepause
     * 退出游戏时广告：gameexit
     * 礼物广告：gamegift
     * 默认广告：gamedefault
     */
    public void ShowFullScreenAd(string adpoint)
    {
        // adpoint goes unchanged to the Java ShowAd method; AdUnionFullAdPoints holds the same
        // names.
        if (_class != null)
            _class.CallStatic("ShowAd", adpoint);
    }
    public void ShowBannerAd(int position)
    {
        // position is forwarded unchanged as an int, using the codes AdUnionBannerPos defines.
        if (_class != null)
            _class.CallStatic("ShowBannerAd", position);
    }

    public void CloseBannerAd(bool closeForever = false)
    {
        if (_class != null)
            _class.CallStatic("CloseBannerAd", closeForever);
    }

    public void DestroyAds()
    {
        if (_class != null)
            _class.CallStatic("DestroyAds");
    }

    public void StartAds()
    {
        if (_class != null)
            _class.CallStatic("StartAds");
    }

    public void StopAds()
    {
        if (_class != null)
            _class.CallStatic("StopAds");
    }

    public void ShowMoreGame()
    {
        if (_class != null)
            _class.CallStatic("ShowMoreGame");
    }

    public void ShowMoreGame(bool useWebView)
    {
        // Same Java method name as the parameterless overload; the bool argument selects the Java
        // overload that takes useWebView.
        if (_class != null)
            _class.CallStatic("ShowMoreGame", useWebView);
    }

    public string GetMoreUrl()
    {
        // Returns null without the bridge, so callers must handle a missing URL.
        if (_class != null)
            return _class.CallStatic<string>("GetMoreUrl");

        return null;
    }

    public void ShowTaltetixContinueAds()
    {
        if (_class != null)
            _class.CallStatic("ShowTaltetixContinueAds");
    }

    public void ShowTaltetixExitAds()
    {
        if (_class != null)
            _class.CallStatic("ShowTaltetixExitAds");
    }

    public void ShowFreeCoin()
    {
        if (_class != null)
            _class.CallStatic("ShowFreeCoin");
    }

    public void OnResume()
    {
        // TaltetixListener calls this when the app regains focus.
        if (_class != null)
            _class.CallStatic("OnResume");
    }

    public void OnPause()
    {
        // TaltetixListener calls this when the app is paused.
        if (_class != null)
            _class.CallStatic("OnPause");
    }
    /** ---------- 广告 end -----------*/

    public void OnStart()
    {
        // TaltetixListener.Awake calls this only when payment is on in the config; at quit OnStop
        // and then OnDestroy follow under the same condition.
        if (_class != null)
            _class.CallStatic("OnStart");
    }

    public void OnStop()
    {
        if (_class != null)
            _class.CallStatic("OnStop");
    }

    public void OnDestroy()
    {
        if (_class != null)
            _class.CallStatic("OnDestroy");
    }

    /** ------------ Facade相关 -----------*/

    public void ShowAlertDialog(string title, string msg, string centerBtn, string leftBtn = "", string rightBtn = "", bool cancelable = true)
    {
        // leftBtn and rightBtn default to empty strings and cancelable to true; all values go to
        // Java unchanged.
        if (_class != null)
            _class.CallStatic("ShowAlertDialog", title, msg, centerBtn, leftBtn, rightBtn, cancelable);
    }

    /**
     *  弹出一个提示条，Android Toast功能
     *  msg提示内容
     *  isLong 是否长时间显示
     */
    public void Toast(string msg, bool isLong = true)
    {
        if (_class != null)
            _class.CallStatic("Toast", msg, isLong);
    }

    public bool OnQuit()
    {
        // Without the bridge the quit request reports false.
        if (_class != null)
            return _class.CallStatic<bool>("OnQuit");
        return false;
    }

    public string GetLangCode()
    {
        // Language falls back to en without the bridge.
        if (_class != null)
            return _class.CallStatic<string>("GetLangCode");
        else
            return "en";
    }

    public string GetCountryCode()
    {
        // Without the bridge the country code falls back to CN.
        if (_class == null)
            return "CN";
        if (_class != null)
            return _class.CallStatic<string>("GetCountryCode");
        else
            return "US";
    }

    public string GetUniqueIdentifier()
    {
        // Without the bridge the id is Unity's deviceUniqueIdentifier passed through
        // MCryptUtil.Md5.
        if (_class == null)
            return MCryptUtil.Md5(UnityEngine.SystemInfo.deviceUniqueIdentifier);
        if (_class != null)
            return _class.CallStatic<string>("GetUniqueIdentifier");
        else
            return MCryptUtil.Md5(UnityEngine.SystemInfo.deviceUniqueIdentifier);
    }

    /** ------------ Facade相关 end-----------*/

    public bool IsBillingPurchased(int billingId)
    {
        // Billing queries report false without the bridge, so every id reads as not purchased and
        // billing as unsupported.
        if (_class != null)
            return _class.CallStatic<bool>("IsBillingPurchased", billingId);
        return false;
    }
    public bool IsBillingSupported()
    {
        if (_class != null)
            return _class.CallStatic<bool>("IsBillingSupported");
        return false;
    }
    public void DoBilling(int billingId)
    {
        if (_class != null)
            _class.CallStatic("DoBilling", billingId);
    }
    public string PaymentJson()
    {
        if (_class != null)
            return _class.CallStatic<string>("PaymentJson");
        return null;
    }
    public Hashtable PaymentInfo()
    {
        // Null without the bridge. Also null when the decoded JSON's top level is not an object,
        // because of the as cast.
        string data = PaymentJson();
        if (data != null)
        {
            return MiniJSON.jsonDecode(data) as Hashtable;
        }
        return null;
    }

    /** Google GameService-------*/

    public bool HasAuthorised()
    {
        if(_class != null)
        {
            return _class.CallStatic<bool>("HasAuthorised");
        }
        return false;
    }

    public void ShowLeaderBoards(string leaderBoardId)
    {
        if (_class != null)
        {
            _class.CallStatic("ShowLeaderBoards", leaderBoardId);
        }
    }


    public void ShowAllLeaderBoards()
    {
        if (_class != null)
        {
            _class.CallStatic("ShowAllLeaderBoards");
        }
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        if (_class != null)
        {
            // score is sent as a Java long. The int overload further down uses the same Java name;
            // the argument types decide which Java method runs.
            _class.CallStatic("SubmitScore", leaderboardId, score);
        }
    }

    public void ShowAchievements()
    {
        if (_class != null)
        {
            _class.CallStatic("ShowAchievements");
        }
    }

    public void UnlockAchievement(string achievementId)
    {
        if(_class != null)
        {
            _class.CallStatic("UnlockAchievement", achievementId);
        }
    }

    public void RevealAchievement(string achievementId)
    {
        if (_class != null)
        {
            _class.CallStatic("RevealAchievement", achievementId);
        }
    }

    public void IncrementAchievement(string achievementId, int numSteps)
    {
        if (_class != null)
        {
            _class.CallStatic("IncrementAchievement", achievementId, numSteps);
        }
    }

    public void LoadAchievements(Action<string> onComplete=null)
    {
        if (_class != null)
        {
            // With no callback the Java call still runs, and the result reaches only handlers that
            // are already subscribed.
            if(onComplete != null)
            {
                // The handler answers this load only: it unsubscribes itself when the result comes.
                Action<string> onResult = null;
                onResult = (data) =>
                {
                    TaltetixListener.OnLoadAchievementsCompleteEvent -= onResult;
                    onComplete(data);
                };//Action
                // The handler is attached before the Java call, so it is in place whenever the
                // result arrives.
                TaltetixListener.OnLoadAchievementsCompleteEvent += onResult;
            }
            _class.CallStatic("LoadAchievements");
        }
    }

    public void SaveToCloud(int keyNum, string bytes)
    {
        if (_class != null)
        {
            _class.CallStatic("SaveToCloud", keyNum, bytes);
        }
    }

    public void LoadFromCloud(int keyNum, Action<string> onSuccess, Action<string> onFail = null)
    {
        if (_class != null)
        {
            // With both callbacks null no handler is attached, but the load is still requested.
            if (onSuccess!=null || onFail!=null)
            {
                // onResult is declared before it is assigned so the lambda can refer to itself
                // when it unsubscribes.
                Action<bool, string> onResult = null;
                onResult = (success, data) =>
                {
                    // A null result calls neither callback, but the handler still detaches, so
                    // this load gets no answer.
                    if (data != null)
                    {
                        if (success)
                        {
                            if (onSuccess != null)
                            {
                                onSuccess(data);
                            }
                        }
                        else
                        {
                            if (onFail != null)
                            {
                                onFail(data);
                            }
                        }
                    }
                    // Each attached handler detaches on the first result it sees; if two loads
                    // overlap, both handlers act on that first result.
                    TaltetixListener.OnGoogleCloudLoadResultEvent -= onResult;
                };//Action
                TaltetixListener.OnGoogleCloudLoadResultEvent += onResult;
            }
            _class.CallStatic("LoadFromCloud", keyNum);
        }
    }

    public void SignOut(Action onSuccess, Action<string> onFail = null)
    {
        if (_class != null)
        {
            if (onSuccess != null || onFail != null)
            {
                Action<string> onResult = null;
                onResult = (data) =>
                {
                    if (data != null)
                    {
                        // Only a signedout prefix counts as success and an error prefix as
                        // failure. Any other string, such as a success from a sign-in on the
                        // shared event, calls neither, yet the handler still detaches.
                        if (data.StartsWith("signedout"))
                        {
                            if (onSuccess != null)
                            {
                                onSuccess();
                            }
                        }
                        else if (data.StartsWith("error"))
                        {
                            if (onFail != null)
                            {
                                onFail(data);
                            }
                        }
                    }
                    TaltetixListener.GoogleAuthResultEvent -= onResult;
                };//Action
                TaltetixListener.GoogleAuthResultEvent += onResult;
            }
            _class.CallStatic("SignOut");
        }
    }

    public void SignIn(Action onSuccess=null, Action<string> onFail = null)
    {
        if (_class != null)
        {
            if (onSuccess != null || onFail != null)
            {
                Action<string> onResult = null;
                onResult = (data) =>
                {
                    if(data != null)
                    {
                        // Shares GoogleAuthResultEvent with SignOut. Here a success prefix calls
                        // onSuccess, an error prefix passes the whole string to onFail, and
                        // anything else is ignored.
                        if (data.StartsWith("success"))
                        {
                            if (onSuccess != null)
                            {
                                onSuccess();
                            }
                        }
                        else if (data.StartsWith("error"))
                        {
                            if (onFail != null)
                            {
                                onFail(data);
                            }
                        }
                    }
                    TaltetixListener.GoogleAuthResultEvent -= onResult;
                };//Action
                
                TaltetixListener.GoogleAuthResultEvent += onResult;
            }
            _class.CallStatic("SignIn");
        }

    }
  
     
   
    public void Share(string title,string text,bool capture)
    {

        // Returns quietly without the bridge; title, text and capture go to Java unchanged.
        if (_class == null)
            return;

        _class.CallStatic("Share", title, text, capture);
    }

    public void Share(bool capture)
    {

        if (_class == null)
            return;

        _class.CallStatic("Share", capture);
    }



    /// <summary>
    /// Takes an int score plus a dynamic string; it shares the Java method name with the
    /// leaderboard overload above.
    /// </summary>
    public void SubmitScore(int score , string dynamic)
    {
        if (_class == null)
            return;

        _class.CallStatic("SubmitScore", score, dynamic);
        
    }

    public string GetColorString(string str, string color)
    {
        // Without the bridge, str comes back unchanged.
        if (_class == null)
            return str;

        return _class.CallStatic<string>("GetColorString", str, color);
    }

    public void SubmitDynamic(string dynamic)
    {
        if (_class == null)
            return;

        _class.CallStatic("SubmitDynamic", dynamic);
    }


    /// <summary>
    /// The achievement id here is an int, unlike the string ids used by UnlockAchievement and the
    /// related methods.
    /// </summary>
    public void SubmitAchievement(int achievementId,string achievementName,string dynamic)
    {
        if (_class == null)
            return;
        
        _class.CallStatic("SubmitAchievement", achievementId, achievementName, dynamic);
    }


    public void ShowFloatView(bool isShowRank)
    {
        if (_class == null)
            return;
        _class.CallStatic("ShowFloatView", isShowRank);
    }

    public void ShowRank()
    {
        if (_class == null)
            return;

        _class.CallStatic("ShowRank");
    }

    public void ShowTheyAlsePlay()
    {
        if (_class == null)
            return;

        _class.CallStatic("ShowTheyAlsePlay");
    }

    public void ShowSns()
    {
        if (_class == null)
            return;

        _class.CallStatic("ShowSns");
    }

    public string GetHistoryBestScore()
    {
        // Null without the bridge; otherwise the Java value as a string.
        if (_class == null)
            return null;

        return _class.CallStatic<string>("GetHistoryBestScore");
    }

    public string GetNickName()
    {
        if (_class == null)
            return null;

        return _class.CallStatic<string>("GetNickName");
    }


    /** GoogleAnalytics*/
    public void TrackView(string appScreen)
    {
        if (_class == null)
            return;

        _class.CallStatic("TrackView", appScreen);
    }

    public void TrackEvent(string category, string action, string label, long value)
    {
        if (_class == null)
            return;
        
        // The analytics methods forward their arguments unchanged; long values go over as Java
        // long.
        _class.CallStatic("TrackEvent", category , action , label, value);
    }

    public void TrackException(string description, Boolean fatal)
    {
        if (_class == null)
            return;
        _class.CallStatic("TrackException", description, fatal);
    }

    public void TrackSocial(string network, string action, string target)
    {
        if (_class == null)
            return;
        _class.CallStatic("TrackSocial",network, action, target);
    }

    public void TrackTiming(string category, long intervalInMilliseconds, string name , string label)
    {

	
        if (_class == null)
            return;

        _class.CallStatic("TrackTiming", category , intervalInMilliseconds , name , label);
    }

    // Record a transaction
    public void TrackTransaction(string TransactionId, long orderTotal, long tax, long cost)
    {
        if (_class == null)
            return;

        // The amounts are whole long values and are not scaled here.
        _class.CallStatic("TrackTransaction",TransactionId, orderTotal, tax,cost);
    }

    // Record a item
    public void TrackTransactionItem(string TransactionId, long orderTotal, long tax, long cost ,
        string ProductSKU , string ProductName , long price , long num , string category)
    {
        if (_class == null)
            return;

        // Repeats the transaction id and totals with each item's SKU, name, price, count and
        // category.
        _class.CallStatic("TrackTransactionItem", TransactionId, orderTotal, tax, cost,
            ProductSKU , ProductName , price , num , category);
    }
    /** GoogleAnalytics End*/
}
