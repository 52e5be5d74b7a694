/*
 * Awake brings up the listener and starts a NetUtil connection check; OnDestroy runs
 * TaltetixFacade.Init once TaltetixConf has loaded.
 */
using UnityEngine;

using NorvaDex.Utils;

public sealed class TaltetixInit : MonoBehaviour
{

	// Use this for initialization	
	void Awake()
	{
        TaltetixListener ls = TaltetixListener.Instance;
        ls.enabled = true;

        NetUtil.checkConnection(null, 3);
	}

	void OnDestroy()
	{
        if (TaltetixConf.hasInit)
            TaltetixFacade.Instance.Init();
	}
}
