/*
 * Shows a non-negative integer as a row of digit sprites, one UISpriteAnimation per digit, where
 * frame n shows digit n. Awake measures every frame's width from the template NumTrans, which also
 * serves as the first digit. setNum then clones or destroys digits until there is one per decimal
 * digit, sets their frames and lays them out by AlignType around the template's starting position.
 * Clones share the template's parent, and one widths array serves all digits.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimNum : MonoBehaviour
{
	public Transform NumTrans;
	public enum ALIGN_TYPE{
		LEFT, CENTER, RIGHT
	};
	public ALIGN_TYPE AlignType;
	public float NumWidthRate = 0.275f;
	
	protected Transform parent;
	
	private List<UISpriteAnimation> nums = new List<UISpriteAnimation>();
	private int numValue = 0;
	private float[] numsWidth = null;
	private float initX;
	private float initY;
		
	void Awake()
	{
		init();
		// The component needs no per-frame work; it is driven only through setNum.
		enabled = false;
	}
	
	private void init()
	{
		// Init Frame widths for align
		if(numsWidth == null && NumTrans != null){
			parent = NumTrans.parent;
			initX = NumTrans.localPosition.x;
			initY = NumTrans.localPosition.y;
			
			UISpriteAnimation anim = NumTrans.GetComponent<UISpriteAnimation>();
			anim.RebuildSpriteList();
			int frames = anim.frames;
			// With no frames, numsWidth stays null, so every later setNum retries init and the
			// template is not added to nums.
			if(frames <= 0){
				return;
			}
			anim.currentFrame = frames - 1;
			nums.Add(anim);

			numsWidth = new float[frames];
			for(int i = 0; i < frames ; i++){
				anim.gotoAndStop(i);
				// Layout adds the stored widths of two neighbouring digits to get their spacing.
				// For example, a 40-wide sprite with rate 0.275 gives each side 11 units.
				numsWidth[i] = anim.gameObject.GetComponent<UISprite>().GetAtlasSprite().inner.width * NumWidthRate;
			}

			anim.gotoAndStop(0);
		}
		
	}
	
	public void setNum(int numValue)
	{
		// Init Frame widths for align
		if(numsWidth == null && NumTrans != null){
			init();
		}

		// A negative value is ignored, and the previous number stays shown.
		if(numValue < 0){
			return;
		}

		this.numValue = numValue;
		int len = nums.Count;
		int valLen = numValue.ToString().Length;
		// Going from 2 to 4 digits adds two clones of the template.
		if(valLen > len){
			for(;len < valLen;len++){
				nums.Add(getNumAnim());
			}
		}
		else if(valLen < len){
			// Surplus trailing digits are destroyed and their slots nulled, then the nulls are
			// removed from the back so the indexes stay valid. Index 0, the template, survives
			// because every value has at least one digit.
			UISpriteAnimation helpAnim = null;
			for(;valLen < len; valLen++){
				helpAnim = nums[valLen];
				if(helpAnim != null){
					nums[valLen] = null;
					Destroy(helpAnim.gameObject);
				}
			}
			
			len = nums.Count - 1;
			for(; len >= 0; len--){
				if(nums[len] == null){
					nums.RemoveAt(len);
				}
			}
		}
		
		refreshNum();
	}
	
	private UISpriteAnimation getNumAnim()
	{
		UISpriteAnimation anim = null;
		// The clone shares the template's parent, so its localPosition is in the same space as
		// initX and initY. refreshNum and resetAlign later overwrite the frame and position set
		// here.
		anim = ((Transform)Instantiate(NumTrans)).GetComponent<UISpriteAnimation>();
		Transform trans = anim.transform;
		trans.parent = parent;
		trans.GetComponent<UISprite>().MakePixelPerfect();
		
		anim.RebuildSpriteList();
		anim.gotoAndStop(1);
		trans.localPosition = Vector3.zero;
		
		return anim;
	}

	private void refreshNum()
	{
		char[] helpNums = numValue.ToString().ToCharArray();
		int nLen = helpNums.Length;
		int i = 0;
		UISpriteAnimation anim = null;
		int helpNum = 0;
		for(; i < nLen; i++){
			anim = nums[i];
			if(anim != null){
				// A digit character maps straight to a frame, so '7' goes to frame 7.
				helpNum = int.Parse(helpNums[i].ToString());
				anim.gotoAndStop(helpNum);
			}
		}

		resetAlign();
	}

	private void resetAlign()
	{
		int len = nums.Count;
		if(len <= 0){
			return;
		}

		int index = 0;
		UISpriteAnimation helpAnim = null;
		UISpriteAnimation cAnim = null;
		Transform helpTrans = null;
		Vector3 helpPos = Vector3.zero;
		// LEFT pins the first digit at the start position and steps right. Each step adds the
		// previous and current digit widths.
		if(AlignType == ALIGN_TYPE.LEFT){
			index = 1;
			helpAnim = nums[0];
			if(helpAnim != null){
				helpTrans = helpAnim.transform;
				helpPos = helpTrans.localPosition;
				helpPos.x = initX;
				helpPos.y = initY;
				helpTrans.localPosition = helpPos;
			}
			
			for(;index < len;index++){
				cAnim = nums[index];
				if(cAnim == null){
					continue;
				}
				helpAnim = nums[index - 1];
				if(helpAnim == null){
					continue;
				}
				
				helpTrans = cAnim.transform;
				helpPos = helpTrans.localPosition;
				helpPos.x = helpAnim.transform.localPosition.x + numsWidth[helpAnim.currentFrame] + numsWidth[cAnim.currentFrame];
				helpPos.y = initY;
				helpTrans.localPosition = helpPos;
			}
		}
		else if(AlignType == ALIGN_TYPE.CENTER){
			int j = 0;
			// CENTER pins the middle digit (len/2) and fills outward both ways. With 3 digits,
			// index 1 sits at initX. With 4 digits, index 2 is shifted right by its own width and
			// index 1 lands at initX minus its width, so the middle pair straddles initX.
			index = len / 2;
			helpAnim = nums[index];
			
			if(helpAnim != null){
				helpTrans = helpAnim.transform;
				helpPos = helpTrans.localPosition;
				if(len % 2 == 0){
					helpPos.x = initX + numsWidth[helpAnim.currentFrame];
				}
				else{
					helpPos.x = initX;
				}
				helpPos.y = initY;
				helpTrans.localPosition = helpPos;
			}

			j = index + 1;
			for(;j < len; j++){
				cAnim = nums[j];
				if(cAnim == null){
					continue;
				}
				helpAnim = nums[j - 1];
				if(helpAnim == null){
					continue;
				}
				
				helpTrans = cAnim.transform;
				helpPos = helpTrans.localPosition;
				helpPos.x = helpAnim.transform.localPosition.x + numsWidth[helpAnim.currentFrame] + numsWidth[cAnim.currentFrame];
				helpPos.y = initY;
				helpTrans.localPosition = helpPos;
			}

			j = index - 1;
			for(;j >= 0; j--){
				cAnim = nums[j];
				if(cAnim == null){
					continue;
				}
				helpAnim = nums[j + 1];
				if(helpAnim == null){
					continue;
				}
				
				helpTrans = cAnim.transform;
				helpPos = helpTrans.localPosition;
				helpPos.x = helpAnim.transform.localPosition.x - numsWidth[helpAnim.currentFrame] - numsWidth[cAnim.currentFrame];
				helpPos.y = initY;
				helpTrans.localPosition = helpPos;
			}
		}
		else{
			// RIGHT pins the last digit at the start position and walks left, subtracting
			// neighbouring widths.
			index = len - 2;
			helpAnim = nums[len - 1];
			if(helpAnim != null){
				helpTrans = helpAnim.transform;
				helpPos = helpTrans.localPosition;
				helpPos.x = initX;
				helpPos.y = initY;
				helpTrans.localPosition = helpPos;
			}
			
			for(;index >= 0; index--){
				cAnim = nums[index];
				if(cAnim == null){
					continue;
				}
				helpAnim = nums[index + 1];
				if(helpAnim == null){
					continue;
				}
				
				helpTrans = cAnim.transform;
				helpPos = helpTrans.localPosition;
				helpPos.x = helpAnim.transform.localPosition.x - numsWidth[helpAnim.currentFrame] - numsWidth[cAnim.currentFrame];
				helpPos.y = initY;
				helpTrans.localPosition = helpPos;
			}
		}
	}
	
	public int curNum()
	{
		return numValue;
	}
}
