/*
 * Forwards app pause, focus and quit to TaltetixFacade. Methods taking one string, called by name
 * on this object, re-raise their data as static C# events. Instance finds a listener in the scene
 * or creates a persistent one. Awake stores the facade, loads TaltetixConf and calls OnStart when
 * payment is on. Payment messages are split at colons into an integer id and a text part.
 */
using UnityEngine;
using System;
using NorvaDex.Utils;
using NorvaDex;

//注：游戏启动之后，挂上此CS，它会自动创建脚本

public class TaltetixListener : MonoBehaviour
{
	
	/// <summary>
	/// Checked through Unity's bool conversion, so a destroyed listener counts as missing and is
	/// found again or recreated.
	/// </summary>
	private static TaltetixListener _instance;
    /// <summary>
    /// Assigned by Awake, for a listener the Instance getter creates and one placed in the scene.
    /// </summary>
    private static TaltetixFacade taltetixFacade;
    /*************************支付回调******************/

    public static event Action<string> GoogleAuthResultEvent;

    public static event Action<bool, string> OnGoogleCloudLoadResultEvent;

    public static event Action<int> GetFreeGoldSuccessEvent;

    public static event Action<int, string> OnPaymentTimesOutEvent;

    public static event Action<int, string> OnPaymentSuccessEvent;

    /** 计费失败时回调  */
    public static event Action<int,string> OnPaymentFailureEvent;

    /**  用户操作中取消计费时回调  */
    public static event Action<int,string> OnPaymentCancelEvent;

    public static event Action<string> OnAlertDlgBtnClickEvent;

    public static event Action<string> OnLoadAchievementsCompleteEvent;

    /*************************支付回调******************/

    public static TaltetixListener Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = (TaltetixListener)FindObjectOfType(typeof(TaltetixListener));

                if (!_instance)
                {
                    // The created object survives scene loads through DontDestroyOnLoad; a
                    // listener found in the scene gets no such call here.
                    GameObject container = new GameObject("TaltetixListener");
                    _instance = container.AddComponent<TaltetixListener>();
                    
                    DontDestroyOnLoad(container);
                }
            }

            return _instance;
        }
        
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // Uses the facade set in Awake. Only pausing and regaining focus are reported;
            // unpausing and losing focus send nothing.
            taltetixFacade.OnPause();
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if(focusStatus)
        {
            taltetixFacade.OnResume();
        }
    }

    void OnApplicationQuit()
    {
        // Teardown matches Awake: only with payment on are OnStop and then OnDestroy sent.
        if(TaltetixConf.isPaymentOn)
        {
            taltetixFacade.OnStop();
            taltetixFacade.OnDestroy();
        }
    }

    void Awake()
    {
        taltetixFacade = TaltetixFacade.Instance;
        // Config loads before the payment flag is read; if loading fails, isPaymentOn reads false
        // and OnStart is skipped.
        TaltetixConf.Init();
        if (TaltetixConf.isPaymentOn)
        {
            taltetixFacade.OnStart();
        }
    }

    void GoogleAuthResult(string data)
    {
        // Carries both sign-in and sign-out results; the handlers SignIn and SignOut attach tell
        // them apart by prefix.
        GoogleAuthResultEvent(data);
    }

    void OnGoogleCloudLoadResultFail(string data)
    {
        // A cloud load outcome arrives as one of two messages, mapped to the event's bool: false
        // here, true in the success handler.
        OnGoogleCloudLoadResultEvent(false, data);
    }

    void OnGoogleCloudLoadResultSuccess(string data)
    {
        OnGoogleCloudLoadResultEvent(true, data);
    }

    void GetFreeGoldSuccess(string data)
    {
        Debug.Log("GetFreeGoldSuccess + " + data);

        // Unparsable or null data, for example abc, leaves value at 0, and subscribers still
        // receive 0.
        int value = 0;

        try
        {
            value = int.Parse(data);
        }
        catch (Exception e)
        {
            value = 0;
            Debug.Log(e.Message);
        }
       // Raises the event only when it has subscribers; otherwise it only logs.
       if (GetFreeGoldSuccessEvent != null && GetFreeGoldSuccessEvent.GetInvocationList().Length > 0)
       {
            GetFreeGoldSuccessEvent(value);
       }
       else
       {
            Debug.Log("GetFreeGoldSuccessEvent Length = 0");
       }
        Debug.Log("GetFreeGoldSuccess complete");
	} 
    void TaltetixPaymentOnTimesOut(string data)
    {
        // Data is read as id:text, so 3:ok gives id 3 and text ok. Only the first two pieces are
        // used, so 3:a:b yields text a.
        string[] splited = data.Split(new string[] { ":" }, StringSplitOptions.None);
        OnPaymentTimesOutEvent(Int32.Parse(splited[0]), splited[1]);
    }

    void TaltetixPaymentOnSuccess(string data)
    {
        string[] splited = data.Split(new string[] { ":" }, StringSplitOptions.None);
        OnPaymentSuccessEvent(Int32.Parse(splited[0]), splited[1]);
    }
    void TaltetixPaymentOnFailure(string data)
	{
        string[] splited = data.Split(new string[] { ":" }, StringSplitOptions.None);
        OnPaymentFailureEvent(Int32.Parse(splited[0]), splited[1]);
	} 
    void TaltetixPaymentOnCancel(string data)
	{
        string[] splited = data.Split(new string[] { ":" }, StringSplitOptions.None);
        OnPaymentCancelEvent(Int32.Parse(splited[0]), splited[1]);
    } 

    void OnAlertDlgBtnClick(string msg)
    {
        OnAlertDlgBtnClickEvent(msg);
    } 

    void OnLoadAchievementsComplete(string json)
    {
        OnLoadAchievementsCompleteEvent(json);
    }
}
