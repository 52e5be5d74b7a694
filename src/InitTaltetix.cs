/*
 * Starts the Taltetix services once per run. The first instance enables TaltetixListener and
 * checks the connection in Awake. It then polls TaltetixConf.hasInit each frame and calls
 * TaltetixFacade.Init when it turns true.
 */
using UnityEngine;
using NorvaDex.Utils;

public class InitTaltetix : MonoBehaviour {

    /// <summary>
    /// Static, so any later instance, such as one in a reloaded scene, disables itself in Awake.
    /// </summary>
    private static bool hasInit = false;

    private void Awake() {
        if (hasInit) {
            enabled = false;
            return;  
        }
        hasInit = true;

        TaltetixListener.Instance.enabled = true;
        NetUtil.checkConnection (null, 3);
        enabled = true;
    }
	
	// Update is called once per frame
	void Update () {
        if (TaltetixConf.hasInit) {
            TaltetixFacade.Instance.Init ();
            enabled = false;
        }


	}
}
