/*
 * The scene-change screen. init caches its children once and hides it. Load saves LocalDB, shrinks
 * the car from maxScale to minScale over 0.5 s, then swaps the car for the background and load
 * icon and starts the asynchronous level load.
 */
using UnityEngine;
using NorvaDex.Utils;

public class Loading : MonoBehaviour
{

    GameObject loadIcon;
    GameObject bg;
	Transform carClip;
    public Vector3 maxScale = Vector3.one;
    public Vector3 minScale = Vector3.one;
    AsyncLoader loader;

    public void init()
    {
		// bg doubles as the initialisation marker, so repeated calls to init do nothing after the
		// first.
		if (bg == null)
        {
            enabled = false;
			Transform tf = transform;
			carClip = tf.Find("Car");
			bg = tf.Find("Bg").gameObject;
			loadIcon = tf.Find("Load").gameObject;
            CommonUtil.SetActiveSelf(gameObject, false);
        }
    }

    public void Load(string level)
    {
        CommonUtil.SetActiveSelf(gameObject, true);
		CommonUtil.SetActiveSelf(bg, false);
        CommonUtil.SetActiveRecursively(loadIcon, false);
		carClip.localScale = maxScale;
        CommonUtil.SetActiveRecursively(carClip.gameObject, true);
        if (loader == null)
        {
            loader = GetComponent<AsyncLoader>();
        }
        // Local data is saved before the transition starts, so it is written before the level
        // changes.
        LocalDB.save();
        carClip.scaleTo(0.5f, minScale).setOnCompleteHandler((c) =>
        {
            CommonUtil.SetActiveSelf(bg, true);
            CommonUtil.SetActiveRecursively(carClip.gameObject, false);
            CommonUtil.SetActiveRecursively(loadIcon, true);
            loader.AsyncLoadLevel(level);
        });
        enabled = true;
    }
}
