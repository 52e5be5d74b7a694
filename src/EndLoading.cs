/*
 * Shows a loading overlay and can run a callback afterwards, with isLoading marking the busy span.
 * On the very first call (Global.firstLoading), it clears that flag, hides the background and icon
 * at once and never calls the action. Otherwise it shows the background and load icon. The timer
 * callback then swaps them for the car clip, which scales from minScale to maxScale in 0.5s. When
 * that finishes, the clip hides, isLoading clears and the action runs if given.
 */
using NorvaDex.Utils;
using System;
using UnityEngine;
public class EndLoading : MonoBehaviour
{

    private GameObject loadIcon;
    private GameObject bg;
    private Transform carClip;

    public Vector3 maxScale = Vector3.one;
    public Vector3 minScale = Vector3.one;

    //是否处于清理，加载期间
    public static bool isLoading = true;

    /// <summary>
    /// Children are looked up again on every call, and the car clip is hidden first in both paths.
    /// </summary>
    public void Show(Action action = null)
    {
        enabled = false;
        isLoading = true;
        Transform trans = transform;
        carClip = trans.Find("Car");
        bg = trans.Find("Bg").gameObject;
        loadIcon = trans.Find("Load").gameObject;
        CommonUtil.SetActiveRecursively(carClip.gameObject, false);
        if (Global.firstLoading)
        {
            Global.firstLoading = false;
            isLoading = false;
            CommonUtil.SetActiveSelf(bg, false);
            CommonUtil.SetActiveRecursively(loadIcon, false);
        }
        else
        {
            CommonUtil.SetActiveSelf(bg, true);
            CommonUtil.SetActiveRecursively(loadIcon, true);
            carClip.localScale = minScale;
            // Timer is started with 0.5f and a count of 1; its completion callback starts the car
            // transition.
            IceTimer.Start(0.5f, 1, null, () =>
            {
                CommonUtil.SetActiveRecursively(carClip.gameObject, true);
                CommonUtil.SetActiveSelf(bg, false);
                CommonUtil.SetActiveRecursively(loadIcon, false);
                carClip.scaleTo(0.5f, maxScale).setOnCompleteHandler((t) =>
                {
                    CommonUtil.SetActiveRecursively(carClip.gameObject, false);
                    isLoading = false;
                    if (action != null)
                    {
                        action();
                    }
                });
            });
        }
    }
}
