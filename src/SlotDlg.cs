/*
 * Runs a slot-machine popup: a selector bounces across a row of reel slots while item icons
 * reshuffle, and where it stops decides the reward. Show resets icons and selector, scales the
 * popup in with a bounce tween, and enables the component only when the tween ends. A click on
 * StartGo calls slotGo, which picks the reward index and the stop slot and sets isRunning.
 * FixedUpdate then moves the selector through moveSelect and changeIcon, first speeding up, then
 * slowing, and calls showReward when it halts on the chosen slot. Hide reports back through
 * notifications, guided by the static toGiftDlg flag that OnClick sets.
 */
using UnityEngine;
using NorvaDex.Patterns;
using System.Collections.Generic;
using NorvaDex.Utils;

public class SlotDlg : BasePopupUI
{
	public enum ITEM_TYPE
	{
		magnetX2 = 0,
		magnetX1,
		shieldX2,
		shieldX1,
		goldX5000,
		goldX1000,
		goldX500,
		goldX100
	}

	/// <summary>
	/// Static, so every SlotDlg shares it; Show and Hide keep it in step with the popup being open.
	/// </summary>
	public static bool isShow = false;

	private const float maxInterval = 0.5f;
	private const float minInterval = 0.03f;
	private const float stayAtMinTime = 0.35f;

	public GameObject[] itemList;
	//每个算作一个1%
	public int[] itemProb;
	public ITEM_TYPE[] itemReward;
	public Transform[] initPosItem;

	private bool isRunning;

	private Vector3[] itemPos;

	private Transform selected;
	private UISpriteAnimation selectedAnim;

	private float moveInterval;
	private bool speedUp;
	private float moveTime;
	private int curPosIdx;

	private int randStopPosIdx;
	private int randIdx;

	private bool posAdd = true;
	private bool levelComplete = true;
	private float stayTime;

	private float selectedY;
	private bool iconStoped;
	private UISpriteAnimation startGo;
	public static bool toGiftDlg;

	private int slotWinSound;
	private int slotCount;

	private AnimNum slotGold;

	private GameObject bubble1;
	private GameObject bubble2;
	private GameObject bubble3;
	private bool bubbleStopped;

	public void Awake()
	{
		Transform trans = transform;

		selected = trans.Find("Select");
		selectedAnim = selected.Find("Obj").GetComponent<UISpriteAnimation>();
		selectedAnim.RebuildSpriteList();

		startGo = trans.Find("StartGo").GetComponent<UISpriteAnimation>();
		startGo.RebuildSpriteList();

		slotGold = trans.Find("Gold").Find("GoldNum").GetComponent<AnimNum>();

		int len = initPosItem.Length;
		itemPos = new Vector3[len];
		// Every move copies a slot's x and z but keeps this y for the selector.
		selectedY = selected.localPosition.y;
		len--;
		for (; len >= 0; len--)
		{
			itemPos[len] = initPosItem[len].localPosition;
		}
		// Rewrites itemProb in place from the inspector values into thresholds of 100 minus each
		// value, floored at 0, so 5 becomes 95 and 120 becomes 0; slotGo relies on this form.
		int prob = 0;
		len = itemProb.Length - 1;
		for (; len >= 0; len--)
		{
			prob = itemProb[len];
			prob = 100 - prob;
			if (prob < 0)
			{
				prob = 0;
			}
			itemProb[len] = prob;
		}

		Transform bubble = trans.Find("BubbleTip");
		if (bubble != null)
		{
			bubble1 = bubble.Find("Bubble1").gameObject;
			bubble2 = bubble.Find("Bubble2").gameObject;
			bubble3 = bubble.Find("Bubble3").gameObject;
		}
	}

	public void FixedUpdate()
	{
		if (isRunning)
		{
			// While speeding up, each move shortens the gap by six fixed steps. With a
			// fixedDeltaTime of 0.02 the gap goes 0.4, 0.28, 0.16, 0.04. The next step would give
			// -0.08, which is below minInterval, so the gap is put back to 0.04 and stayTime loses
			// 0.02, holding top speed for about 18 moves.
			if (speedUp)
			{
				if (moveTime > moveInterval)
				{
					moveSelect();

					changeIcon();

					moveTime = 0;
					moveInterval -= Time.fixedDeltaTime * 6;
					if (moveInterval < minInterval)
					{
						if (stayTime < 0)
						{
							speedUp = false;
						}
						else
						{
							moveInterval += Time.fixedDeltaTime * 6;
							stayTime -= Time.fixedDeltaTime;
						}
					}

				}
			}
			else if (moveTime > moveInterval)
			{
				moveSelect();

				moveTime = 0;
				moveInterval += Time.fixedDeltaTime * 5;


				// Past maxInterval the increase is undone, so the selector keeps this pace until
				// it lands on randStopPosIdx.
				if (moveInterval > maxInterval)
				{
					if (curPosIdx == randStopPosIdx)
					{
						// Disabling the component stops further FixedUpdate calls; the selector
						// animation then loops from its last frame while the reward is given.
						enabled = false;
						selectedAnim.loop = true;
						selectedAnim.gotoAndPlay(selectedAnim.frames - 1);
						showReward();
					}
					else
					{
						if (!iconStoped)
						{
							changeIcon(true);
						}
						moveInterval -= Time.fixedDeltaTime * 5;
					}
				}
				else if (maxInterval - moveInterval < Time.fixedDeltaTime * 16)
				{
					// Within sixteen fixed steps of maxInterval the icons freeze with the reward
					// on the stop slot. At a fixedDeltaTime of 0.02 this happens from a gap of
					// 0.18 on.
					changeIcon(true);
				}
				else
				{
					changeIcon();
				}
			}
			// moveTime counts seconds since the last move, and a move happens once it passes
			// moveInterval.
			moveTime += Time.fixedDeltaTime;
		}
	}

	public void Show(bool levelComplete)
	{
		// Ignores a second call while the popup is already open and active.
		if (isShow && CommonUtil.GetActive(gameObject))
		{
			return;
		}

		bubbleStopped = false;

		base.Show();

		isShow = true;

		isRunning = false;
		iconStoped = false;

		// slotCount restarts at 0, so the first spin of each opening is free; OnClick charges for
		// later ones.
		slotCount = 0;
		transform.Find("Gold").gameObject.SetActiveRecursively(false);

		toGiftDlg = false;

		int len = itemList.Length - 1;
		for (; len >= 0; len--)
		{
			CommonUtil.SetActiveRecursively(itemList[len], false);
		}
		len = initPosItem.Length - 1;
		for (; len >= 0; len--)
		{
			initPosItem[len].localPosition = itemPos[len];
			CommonUtil.SetActiveRecursively(initPosItem[len].gameObject, true);
		}

		this.levelComplete = levelComplete;

		selectedAnim.loop = false;
		selectedAnim.gotoAndStop(0);
		selectedAnim.framesPerSecond = 8;

		startGo.gotoAndStop(0);

		curPosIdx = randStopPosIdx = itemPos.Length / 2;
		randIdx = 0;
		Vector3 selectedPos = itemPos[randStopPosIdx];
		selectedPos.y = selectedY;
		selected.localPosition = selectedPos;

		if (levelComplete)
		{
			slotWinSound = 16;
		}
		else
		{
			slotWinSound = 2;
		}

		Transform trans = transform;
		Vector3 oriScale = trans.localScale;
		// Starts at a fifth of its scale and bounces back over 0.5 seconds; FixedUpdate stays idle
		// until a spin sets isRunning.
		trans.localScale = oriScale * 0.2f;
		Go.to(trans, 0.5f, new GoTweenConfig().scale(oriScale).setEaseType(GoEaseType.BounceOut))
			.setOnCompleteHandler((c) =>
			{
				enabled = true;

				if (trans.Find("BubbleTip") != null)
				{
					startBubble();
				}
			});
	}

	public void OnClick()
	{
		if (isRunning)
		{
			return;
		}
		string hitName = UICamera.lastHit.transform.name;
		if (hitName.Equals("StartGo"))
		{
			if (slotCount > 0)
			{
				SoundManager.PlaySound(1);
				// Later spins cost 300 gold. Without enough gold, the gold dialog is opened with
				// Notifications.SHOW_SLOT as body after a level, or -1 otherwise.
				if (LocalDB.gold >= 300)
				{
					LocalDB.updateGold(-300);
					slotGo();
				}
				else
				{
					Facade.Instance.SendNotification(Notifications.SHOW_GOLD_NO_ENOUGH, levelComplete ? Notifications.SHOW_SLOT : -1);
				}
			}
			else
			{
				SoundManager.PlaySound(0);
				slotGo();
			}
		}
		else if (hitName.Equals("CloseBtn"))
		{
			SoundManager.PlaySound(0);
			Hide();
		}
		else if (hitName.Equals("GiftBox"))
		{
			SoundManager.PlaySound(0);
			// Set before Hide so that Hide skips SHOW_COMPLETE_BTNS.
			toGiftDlg = true;
			Hide();
			Facade.Instance.SendNotification(Notifications.SHOW_GIFT_DLG);
		}
	}

	private void slotGo()
	{
		speedUp = true;
		posAdd = true;
		stayTime = stayAtMinTime;
		moveTime = 0;
		slotCount++;
		moveInterval = 0.4f;

		selectedAnim.loop = false;
		selectedAnim.gotoAndStop(0);

		iconStoped = false;
		isRunning = true;
		enabled = true;

		// Picks the reward by scanning itemProb in array order. The first threshold not above the
		// roll fixes curMinProb, later entries with exactly that threshold join it, and one
		// candidate is drawn. With thresholds 99, 95, 80, 80 and a roll of 85, indices 2 and 3 are
		// the candidates. A roll below every threshold falls back to the last item.
		int rand = Random.Range(0, 100);
		List<int> idx = new List<int>();
		int curMinProb = -1;
		for (int i = 0, len = itemProb.Length; i < len; i++)
		{
			if (curMinProb < 0)
			{
				if (rand >= itemProb[i])
				{
					curMinProb = itemProb[i];
					idx.Add(i);
				}
			}
			else if (itemProb[i] == curMinProb)
			{
				idx.Add(i);
			}
		}

		int listLen = idx.Count;
		if (listLen > 0)
		{
			listLen = Random.Range(0, listLen);
			randIdx = idx[listLen];
		}
		else
		{
			randIdx = itemList.Length - 1;
		}

		// The stop slot is drawn apart from the reward; changeIcon later puts the reward icon
		// there.
		randStopPosIdx = Random.Range(0, itemPos.Length);
	}

	private void moveSelect()
	{
		// Walks back and forth without repeating an end: with five slots the path is
		// 0,1,2,3,4,3,2,1,0,1 and so on.
		if (posAdd)
		{
			curPosIdx++;
			if (curPosIdx >= itemPos.Length)
			{
				curPosIdx -= 2;
				posAdd = false;
			}
		}
		else
		{
			curPosIdx--;
			if (curPosIdx < 0)
			{
				curPosIdx = 1;
				posAdd = true;
			}
		}
		Vector3 pos = itemPos[curPosIdx];
		pos.y = selectedY;
		selected.localPosition = pos;
	}

	private void changeIcon(bool stop = false)
	{
		if (iconStoped)
		{
			return;
		}

		// Hides every item and gives each slot a different random one, so itemList needs at least
		// as many entries as there are slots.
		int len = itemList.Length;
		List<int> cachedIdx = new List<int>((int)(len / 0.8f));
		len--;
		for (; len >= 0; len--)
		{
			cachedIdx.Add(len);
			CommonUtil.SetActiveRecursively(itemList[len], false);
		}

		int lastIdx = 0;

		if (stop)
		{
			iconStoped = true;
			// Removed from the pool so the reward shows only at randStopPosIdx.
			cachedIdx.Remove(randIdx);
			len = itemPos.Length - 1;
			for (; len >= 0; len--)
			{
				if (len == randStopPosIdx)
				{
					itemList[randIdx].transform.localPosition = itemPos[len];
					CommonUtil.SetActiveRecursively(itemList[randIdx], true);
				}
				else
				{
					lastIdx = Random.Range(0, cachedIdx.Count);
					itemList[cachedIdx[lastIdx]].transform.localPosition = itemPos[len];
					CommonUtil.SetActiveRecursively(itemList[cachedIdx[lastIdx]], true);
					cachedIdx.RemoveAt(lastIdx);
				}
			}
		}
		else
		{
			len = itemPos.Length - 1;
			for (; len >= 0; len--)
			{
				lastIdx = Random.Range(0, cachedIdx.Count);
				itemList[cachedIdx[lastIdx]].transform.localPosition = itemPos[len];
				CommonUtil.SetActiveRecursively(itemList[cachedIdx[lastIdx]], true);
				cachedIdx.RemoveAt(lastIdx);
			}
		}
	}

	private void showReward()
	{
		transform.Find("Gold").gameObject.SetActiveRecursively(true);

		slotGold.setNum(300);

		startGo.gotoAndStop(1);

		isRunning = false;

		SoundManager.PlaySound(slotWinSound);

		ITEM_TYPE type = itemReward[randIdx];
		switch (type)
		{
			case ITEM_TYPE.magnetX2:
				LocalDB.updateMagnet(2);
				break;
			case ITEM_TYPE.magnetX1:
				LocalDB.updateMagnet(1);
				break;
			case ITEM_TYPE.shieldX2:
				LocalDB.updateShield(2);
				break;
			case ITEM_TYPE.shieldX1:
				LocalDB.updateShield(1);
				break;
			case ITEM_TYPE.goldX5000:
				LocalDB.updateGold(5000);
				break;
			case ITEM_TYPE.goldX1000:
				LocalDB.updateGold(1000);
				break;
			case ITEM_TYPE.goldX500:
				LocalDB.updateGold(500);
				break;
			case ITEM_TYPE.goldX100:
				LocalDB.updateGold(100);
				break;
		}

		// A copy of the winning item floats up. Its Num child takes the icon's y and z with an x
		// of 5, the copy starts 50 units higher, rises 100 more over two seconds and is then
		// destroyed.
		Transform target = itemList[randIdx].transform;
		Transform reward = (Transform)Object.Instantiate(target);
		reward.parent = target.parent;
		reward.localScale = target.localScale;
		reward.localPosition = target.localPosition;

		Transform icon = reward.Find("Obj").Find("Icon");
		Transform num = reward.Find("Obj").Find("Num");

		Vector3 subIconPos = icon.localPosition;
		subIconPos.x = 5;
		num.localPosition = subIconPos;

		Vector3 rewardPos = reward.localPosition;
		rewardPos.y += 50;
		reward.localPosition = rewardPos;
		rewardPos.y += 100f;
		reward.localPositionTo(2f, rewardPos).setOnCompleteHandler((c) =>
		{
			Object.Destroy(reward.gameObject);
		});
	}

	/// <summary>
	/// After a completed level this sends SHOW_COMPLETE_BTNS, unless the player is heading to the
	/// gift dialog. Otherwise UPDATE_SHOP_PROP_NUM makes ShopMediator refresh prop counts.
	/// </summary>
	public override void Hide()
	{
		if (isShow || CommonUtil.GetActive(gameObject))
		{
			base.Hide();

			isShow = false;

			if (levelComplete)
			{
				stopBubble(true);

				if (!toGiftDlg)
				{
					Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_BTNS);
				}
			}
			else
			{
				stopBubble(true);
				Facade.Instance.SendNotification(Notifications.UPDATE_SHOP_PROP_NUM);
			}
		}
	}

	private void startBubble()
	{
		// Chained 0.2-second timers show the bubbles one by one, and the cycle restarts a second
		// later. Each callback checks bubbleStopped, so stopBubble(true) ends the chain at its
		// next tick.
		CommonUtil.SetActiveSelf(bubble1, false);
		CommonUtil.SetActiveSelf(bubble2, false);
		CommonUtil.SetActiveSelf(bubble3, false);

		if (bubbleStopped)
		{
			return;
		}

		IceTimer.Start(0.2f, 1, null, () =>
		{
			if (bubbleStopped)
			{
				return;
			}
			CommonUtil.SetActiveSelf(bubble1, true);

			IceTimer.Start(0.2f, 1, null, () =>
			{
				if (bubbleStopped)
				{
					return;
				}
				CommonUtil.SetActiveSelf(bubble2, true);

				IceTimer.Start(0.2f, 1, null, () =>
				{
					if (bubbleStopped)
					{
						return;
					}
					CommonUtil.SetActiveSelf(bubble3, true);

					IceTimer.Start(1f, 1, null, () =>
					{
						if (bubbleStopped)
						{
							return;
						}
						startBubble();
					});
				});
			});
		});
	}

	private void stopBubble(bool value)
	{
		// Acts only on a change. Stopping also hides all three bubbles; false only clears the
		// flag.
		if (bubbleStopped != value)
		{
			bubbleStopped = value;

			if (value)
			{
				CommonUtil.SetActiveSelf(bubble1, false);
				CommonUtil.SetActiveSelf(bubble2, false);
				CommonUtil.SetActiveSelf(bubble3, false);
			}
		}
	}
}
