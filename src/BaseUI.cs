/*
 * Base for UI screens. Show activates the object and its children, Hide deactivates them and then
 * calls HideComplete, and both leave the component disabled.
 */
using UnityEngine;
using NorvaDex.Utils;

public abstract class BaseUI : MonoBehaviour
{
	#region Function
	
	void Start()
	{
		enabled = false;
	}
	
	public virtual void Show()
	{
		enabled = false;
		if(!CommonUtil.GetActive(gameObject)){
			CommonUtil.SetActiveRecursively(gameObject, true);
		}
	}
	
	public virtual void Hide()
	{
		enabled = false;
		if(CommonUtil.GetActive(gameObject)){
			CommonUtil.SetActiveRecursively(gameObject, false);
			HideComplete();
		}
	}
	
	protected virtual void HideComplete()
	{
		
	}
	#endregion
}
