/*
 * Shows a gift box that is hidden on Awake and grows from zero to its editor scale over 0.2 s when
 * shown. Clicking the Box child opens the more-games page only when TaltetixConf.moreOn is set.
 */
using UnityEngine;
using NorvaDex.Interfaces;
using NorvaDex.Utils;

public class GiftBox : MonoBehaviour
{
    /// <summary>
    /// Captured in Awake before hide, then used by show as the target of the scale tween.
    /// </summary>
    private Vector3 originScale = Vector3.zero;
    public static GiftBox instance = null;

    void Awake()
    {
        originScale = transform.localScale;
        // Each Awake overwrites the static, so the most recently awakened box is the one
        // referenced.
        instance = this;
        hide();
    }

    public void show()
    {
        CommonUtil.SetActiveRecursively(gameObject, true);
        //转场变大
        Transform tf = transform;
        tf.localScale = Vector3.zero;
        tf.scaleTo(0.2f, originScale);
        enabled = false;
    }

	public void hide()
    {
        enabled = false;
        CommonUtil.SetActiveRecursively(transform.gameObject, false);
    }

    public void OnClick()
    {
        SoundManager.PlaySound(0);
        string btn = UICamera.lastHit.transform.name;
		switch (btn)
		{
			case "Box":
                if (TaltetixConf.moreOn)
                {
				    TaltetixFacade.Instance.ShowMoreGame(true);
                }
				break;
		}
    }
}
