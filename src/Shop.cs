/*
 * Runs a tabbed shop screen for cars, weapons, gold packs and props. Start looks up the UI nodes,
 * records the resting pose of each car and weapon model and opens the car tab. OnClick dispatches
 * on the name of the object hit: it either spends gold through LocalDB or sets a payment code,
 * which it hands to TaltetixFacade.DoBilling, and receivePayment or receivePaymentFail later
 * clears the static paymentBuying flag. The curTab setter shows one tab's panels and hides the
 * rest, and updateCarIdx and updateWeaponIdx turn the carousels so the chosen item sits in the
 * center slot. A moveInterval counter, grown in FixedUpdate and reset by each carousel update,
 * throttles arrow clicks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorvaDex.Patterns;
using NorvaDex.Interfaces;
using NorvaDex.Utils;

public class Shop : MonoBehaviour {
	/// <summary>
	/// Tab ids compared against _curTab; the curTab setter has one case for each of the four.
	/// </summary>
	private const int CAR_TAB = 1;
	private const int WEAPON_TAB = 2;
	private const int BANK_TAB = 3;
	private const int PROP_TAB = 4;
	/// <summary>
	/// Pose slot that counts as the car carousel's center; slots 1 and 3 drive the left and right
	/// lock/select signs.
	/// </summary>
	private const int CENTER_CAR_IDX = 2;
	/// <summary>
	/// Weapon index that lands in the middle pose; updateWeaponIdx shifts every slot up by one, so
	/// this becomes pose slot 2.
	/// </summary>
	private const int CENTER_WEAPON_IDX = 1;

	/// <summary>
	/// Minimum seconds between arrow-driven carousel moves; the position and angle tweens
	/// themselves last 0.5 seconds.
	/// </summary>
	private const float MOVE_INTERVAL = 0.7f;

	//Common
	public static int buyCarIdx;
	/// <summary>
	/// Car models in carousel order; this index is also the car index used for LocalDB.carUnlocked
	/// and the price and life tables. Start appends the secret car when it is shown.
	/// </summary>
	public List<AutoRotate> cars;
	/// <summary>
	/// Static flag that is true while a billing request is pending; OnClick refuses to start
	/// another until receivePayment or receivePaymentFail clears it.
	/// </summary>
	public static bool paymentBuying = false;
	
	//CarWeapon
	public AutoRotate[] weapons;
	public GameObject carContent;
	public GameObject weaponContent;
	public GameObject bankContent;
	public Transform secretCar;
	
	/// <summary>
	/// Starts at -1 so the first curTab assignment in Start is never skipped by the setter's
	/// equality check.
	/// </summary>
	private int _curTab = -1;
	
	private Transform trans;
	
	private UISpriteAnimation carBtnBg;
	private GameObject carSelectLabel;
	private GameObject carUnSelectLabel;
	private UISpriteAnimation weaponBtnBg;
	private GameObject weaponSelectLabel;
	private GameObject weaponUnSelectLabel;
	private UISpriteAnimation bankBtnBg;
	private GameObject bankSelectLabel;
	private GameObject bankUnSelectLabel;
	
	/// <summary>
	/// Parallel arrays indexed by car and pose slot: carTrans[i] is model i, and carPos, carAngle
	/// and carScale hold the pose that slot i had at Start, which the carousel assigns to whichever
	/// model rotates into it.
	/// </summary>
	private Transform[] carTrans;
	private Vector3[] carPos;
	private Vector3[] carAngle;
	private Vector3[] carScale;
	
	/// <summary>
	/// weaponTrans holds only weapons[1..3], the three movable models. The pose arrays cover every
	/// entry of weapons, so entries 0 and 4 serve as off-screen start poses, and the array needs at
	/// least five entries.
	/// </summary>
	private Transform[] weaponTrans;
	private Vector3[] weaponPos;
	private Vector3[] weaponAngle;
	private Vector3[] weaponScale;
	
	/// <summary>
	/// Index of the model now in the center slot; it may differ from LocalDB.curCarIdx, which is
	/// the car actually equipped.
	/// </summary>
	private int curCarIdx;
	private int curWeaponIdx;
	
	private GameObject carWeaponCommon;
	private GameObject leftLock;
	private GameObject leftSelect;
	private GameObject centerLock;
	private GameObject centerSelect;
	private GameObject rightLock;
	private GameObject rightSelect;
	
	private GameObject carGoldBuy;
	private AnimNum carGoldPrice;
	
	private GameObject carSelectBtn;
	private UISpriteAnimation carSelectBg;
	
	private AnimNum totalGold;
	
	private GameObject weaponGoldBuy;
	private GameObject weaponUpgrade;
	private GameObject upgradeBtn;
	/// <summary>
	/// One icon per upgrade level; the level cap of 5 used in OnClick and updateWeaponIdx matches
	/// this length.
	/// </summary>
	private GameObject[] upgradeIcon = new GameObject[5];
	private AnimNum upgradeGoldNum;
	private UISpriteAnimation weaponSelectBtnBg;
	private GameObject selectCarLabel;
	private GameObject unSelectCarLabel;
	private GameObject selectWeaponBtn;
	private GameObject unSelectWeaponBtn;
	
	private AnimNum bankGold1;
	private AnimNum bankGold2;
	private AnimNum bankGold3;
	
	/// <summary>
	/// Seconds since the last carousel update, grown in FixedUpdate and reset to 0 by updateCarIdx
	/// and updateWeaponIdx.
	/// </summary>
	private float moveInterval;
	
	/// <summary>
	/// Up to five life pips; updateCarIdx lights the first CAR_LIFE[idx] of them.
	/// </summary>
	private GameObject[] carLifeIcons = new GameObject[5];
	private GameObject carLifeTitleObj;
	
	private GameObject carSkill;
	private UISpriteAnimation carSkillDetail;
	
	private Transform magnetProp;
	private Transform shieldProp;
	private Transform boxProp;
	private GameObject propContent;
	
	private UISpriteAnimation propBtnBg;
	private GameObject propSelectLabel;
	private GameObject propUnSelectLabel;

	private UILabel weaponCurDamage;

	private GameObject bubble1;
	private GameObject bubble2;
	private GameObject bubble3;
	
	/// <summary>
	/// Set by stopBubble(true) to stop the bubble timer chain; startBubble's pending callbacks
	/// check it before each step.
	/// </summary>
	private bool bubbleStopped;

	private UISpriteAnimation skill2Detail;
	private GameObject activeSkillBtn;
	private GameObject unActive;
	/// <summary>
	/// Car whose second-skill purchase is in flight, kept static so receivePayment applies the
	/// skill to that car even if the carousel has moved.
	/// </summary>
	public static int activeSkill2CarIdx = 0;

	/// <summary>
	/// Only assigned in the compact OnlyCarWeapon layout; in the full layout it stays null and
	/// FixedUpdate skips the pulse.
	/// </summary>
	private UISprite startGameBtn;
	private bool btnShow = true;

	/// <summary>
	/// LocalDB is initialized here, before Start and OnClick read gold, unlocks and levels from it.
	/// </summary>
	void Awake() {
		LocalDB.Init();
		Application.targetFrameRate = Global.FRAME_RATE;
		
		trans = transform;
	}
	
	/// <summary>
	/// Builds the whole screen once. It registers the mediator, picks one of the two button
	/// layouts, caches every UI node it later toggles, records model poses, and finally selects
	/// weapon 0 and the car tab. Those last steps run in an order that matters.
	/// </summary>
	void Start () {
		NorvaDex.Patterns.Facade.Instance.RegisterMediator(new ShopMediator(this));
		
		// The secret car joins the car carousel only when LocalDB says so; otherwise it stays
		// hidden and is left out of cars.
		if (LocalDB.shopShowSecretCar) {
			secretCar.parent = carContent.transform;
			secretCar.gameObject.SetActiveRecursively(true);
			// Added before the pose arrays are sized below, so the secret car gets its own
			// carousel slot.
			cars.Add(secretCar.GetComponent<AutoRotate>());
		} else {
			secretCar.gameObject.SetActiveRecursively(false);
		}
		
		Transform btnRoot = null;
		Transform btnTrans = null;
		// The full layout shows car, weapon, bank and prop buttons; the compact one shows only car
		// and weapon plus a pulsing start button. The unused root is hidden.
		if (Global.shopShowAllBtn) {
			btnRoot = trans.Find("ShowAllBtn");
			trans.Find("OnlyCarWeapon").gameObject.SetActiveRecursively(false);
		} else {
			btnRoot = trans.Find("OnlyCarWeapon");
			startGameBtn = btnRoot.Find("StartGame").GetComponent<UISprite>();
			trans.Find("ShowAllBtn").gameObject.SetActiveRecursively(false);
		}
		btnRoot.gameObject.SetActiveRecursively(true);
		
		btnTrans = btnRoot.Find("CarBtn");
		carBtnBg = btnTrans.Find("Bg").GetComponent<UISpriteAnimation>();
		carBtnBg.RebuildSpriteList();
		carSelectLabel = btnTrans.Find("Selected").gameObject;
		carUnSelectLabel = btnTrans.Find("UnSelected").gameObject;
		
		btnTrans = btnRoot.Find("WeaponBtn");
		weaponBtnBg = btnTrans.Find("Bg").GetComponent<UISpriteAnimation>();
		weaponBtnBg.RebuildSpriteList();
		weaponSelectLabel = btnTrans.Find("Selected").gameObject;
		weaponUnSelectLabel = btnTrans.Find("UnSelected").gameObject;
		
		// bankBtnBg and propBtnBg are assigned only in the full layout, so the curTab car and
		// weapon cases touch them only when shopShowAllBtn is true.
		if (Global.shopShowAllBtn) {
			btnTrans = btnRoot.Find("BankBtn");
			bankBtnBg = btnTrans.Find("Bg").GetComponent<UISpriteAnimation>();
			bankBtnBg.RebuildSpriteList();
			bankSelectLabel = btnTrans.Find("Selected").gameObject;
			bankUnSelectLabel = btnTrans.Find("UnSelected").gameObject;
		}
		
		Transform contentTrans = trans.Find("CarWeaponCommon");
		carWeaponCommon = contentTrans.gameObject;
		
		btnTrans = contentTrans.Find("LeftSign");
		leftLock = btnTrans.Find("Lock").gameObject;
		leftSelect = btnTrans.Find("SelectSign").gameObject;
		
		btnTrans = contentTrans.Find("CenterSign");
		centerLock = btnTrans.Find("Lock").gameObject;
		centerSelect = btnTrans.Find("SelectSign").gameObject;
		
		btnTrans = contentTrans.Find("RightSign");
		rightLock = btnTrans.Find("Lock").gameObject;
		rightSelect = btnTrans.Find("SelectSign").gameObject;
		
		btnTrans = trans.Find("CarSelect");
		carSelectBtn = btnTrans.gameObject;
		carSelectBg = btnTrans.Find("Bg").GetComponent<UISpriteAnimation>();
		carSelectBg.RebuildSpriteList();
		selectCarLabel = btnTrans.Find("Select").gameObject;
		unSelectCarLabel = btnTrans.Find("UnSelect").gameObject;
		
		btnTrans = trans.Find("CarGoldBuy");
		carGoldBuy = btnTrans.gameObject;
		carGoldPrice = btnTrans.Find("GoldNum").GetComponent<AnimNum>();
		
		btnTrans = trans.Find("CarLife");
		carLifeTitleObj = btnTrans.gameObject;
		
		totalGold = btnRoot.Find("TotalGold").Find("GoldNum").GetComponent<AnimNum>();
		totalGold.setNum(LocalDB.gold);
		
		CommonUtil.SetActiveRecursively(trans.Find("WeaponMoneyBuy").gameObject, false);
		weaponGoldBuy = trans.Find("WeaponGoldBuy").gameObject;
		btnTrans = bankContent.transform.Find("Item1");
		bankGold1 = btnTrans.Find("GoldNum").GetComponent<AnimNum>();
		btnTrans = bankContent.transform.Find("Item2");
		bankGold2 = btnTrans.Find("GoldNum").GetComponent<AnimNum>();
		btnTrans = bankContent.transform.Find("Item3");
		bankGold3 = btnTrans.Find("GoldNum").GetComponent<AnimNum>();
		btnTrans = trans.Find("WeaponUpgrade");
		weaponUpgrade = btnTrans.gameObject;
		upgradeBtn = btnTrans.Find("UpgradeBtn").gameObject;
		upgradeGoldNum = upgradeBtn.transform.Find("GoldNum").GetComponent<AnimNum>();
		Transform tmpTrans = btnTrans.Find("WeaponSelect");
		weaponSelectBtnBg = tmpTrans.Find("Bg").GetComponent<UISpriteAnimation>();
		selectWeaponBtn = tmpTrans.Find("Select").gameObject;
		unSelectWeaponBtn = tmpTrans.Find("UnSelect").gameObject;
		weaponCurDamage = btnTrans.Find("Damage").GetComponent<UILabel>();
		// Fills upgradeIcon[0..4] from children Icon1..Icon5, counting down; the same pattern
		// fills carLifeIcons below.
		int i = upgradeIcon.Length;
		btnTrans = btnTrans.Find("UpgradeIcon");
		for (; i>0; i--) {
			upgradeIcon[i-1] = btnTrans.Find("Icon"+i).gameObject;
		}

		// carLifeTitleObj ends up as the Title child, replacing the CarLife node stored a few
		// lines earlier.
		btnTrans = trans.Find("CarLife");
		carLifeTitleObj = btnTrans.Find("Title").gameObject;
		i = carLifeIcons.Length;
		for (; i>0; i--) {
			carLifeIcons[i-1] = btnTrans.Find("Icon"+i).gameObject;
		}

		btnTrans = trans.Find("CarSkill");
		carSkill = btnTrans.gameObject;
		carSkillDetail = btnTrans.Find("Skill1").Find("Detail").GetComponent<UISpriteAnimation>();
		carSkillDetail.RebuildSpriteList();
		activeSkillBtn = btnTrans.Find("ActiveSkill").gameObject;
		btnTrans = btnTrans.Find("Skill2");
		skill2Detail = btnTrans.Find("Detail").GetComponent<UISpriteAnimation>();
		skill2Detail.RebuildSpriteList();
		unActive = btnTrans.Find("UnActive").gameObject;

		btnTrans = trans.Find("PropContent");
		propContent = btnTrans.gameObject;
		magnetProp = btnTrans.Find("Magnet");
		shieldProp = btnTrans.Find("Shield");
		boxProp = btnTrans.Find("SlotBox");
		
		if (Global.shopShowAllBtn) {
			btnTrans = btnRoot.Find("PropBtn");
			propBtnBg = btnTrans.Find("Bg").GetComponent<UISpriteAnimation>();
			propBtnBg.RebuildSpriteList();
			propSelectLabel = btnTrans.Find("Selected").gameObject;
			propUnSelectLabel = btnTrans.Find("UnSelected").gameObject;
		}

		btnTrans = trans.Find("BubbleTip");
		bubble1 = btnTrans.Find("Bubble1").gameObject;
		bubble2 = btnTrans.Find("Bubble2").gameObject;
		bubble3 = btnTrans.Find("Bubble3").gameObject;

		// Records each car's authored pose in its slot and turns its rotator off; updateCarIdx
		// later enables only the centered model's rotator.
		int len = cars.Count;
		i = len-1;
		carTrans = new Transform[len];
		carPos = new Vector3[len];
		carAngle = new Vector3[len];
		carScale = new Vector3[len];
		AutoRotate ar = null;
		for (; i>=0; i--) {
			ar = cars[i];
			ar.enabled = false;
			btnTrans = ar.transform;
			
			carTrans[i] = btnTrans;
			carPos[i] = btnTrans.localPosition;
			carAngle[i] = btnTrans.localEulerAngles;
			carScale[i] = btnTrans.localScale;
		}
		
		len = weapons.Length;
		i = len-1;
		// Only weapons 1 to 3 are stored as movable transforms, at weaponTrans[0..2]; weapons 0
		// and the last entry contribute poses only.
		weaponTrans = new Transform[3];
		weaponPos = new Vector3[len];
		weaponAngle = new Vector3[len];
		weaponScale = new Vector3[len];
		for (; i>=0; i--) {
			ar = weapons[i];
			ar.enabled = false;
			btnTrans = ar.transform;
			
			if (i>0 && i<=3) {
				weaponTrans[i-1] = btnTrans;
			}
			weaponPos[i] = btnTrans.localPosition;
			weaponAngle[i] = btnTrans.localEulerAngles;
			weaponScale[i] = btnTrans.localScale;
		}
		
		buyCarIdx = 0;
		
		bubbleStopped = false;
		
		// Run while _curTab is still -1, so only the weapon poses and curWeaponIdx are set and no
		// weapon panels appear. curCarIdx must be 0 before curTab is set, because the car case
		// redraws from curCarIdx.
		updateWeaponIdx(0, false, true);
		curCarIdx = 0;
		curTab = CAR_TAB;
	}
	
	void Update() {
		// A key counts for one frame, so it is read each frame.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Escape is ignored while a popup or the slot dialog is open, matching OnClick's
			// guard.
			if (BasePopupUI.HasUIShow() || SlotDlg.isShow)
				return;
			stopBubble(true);
			NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOP_BACK);
		}
	}

	/// <summary>
	/// Besides advancing the carousel throttle, it pulses the compact layout's start button. Alpha
	/// rises at 2 per second until it passes 1.5, then falls until it drops below 0. From 0, the
	/// rising half takes about 0.75 seconds.
	/// </summary>
	void FixedUpdate() {
		moveInterval += Time.fixedDeltaTime;
		if (startGameBtn != null) {
			if (btnShow) {
				startGameBtn.alpha += Time.fixedDeltaTime*2;
				if (startGameBtn.alpha > 1.5f)
					btnShow = false;
			} else {
				startGameBtn.alpha -= Time.fixedDeltaTime*2;
				if (startGameBtn.alpha < 0)
					btnShow = true;
			}
		}
	}
	
	/// <summary>
	/// Dispatches on the name of the last object UICamera hit. Branches either act at once or set
	/// payment to a billing code; payment stays -1 when nothing is to be billed.
	/// </summary>
	public void OnClick() {
		if (BasePopupUI.HasUIShow() || SlotDlg.isShow)
			return;
		
		int payment = -1;
		switch (UICamera.lastHit.transform.name) {
		case "Back":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			stopBubble(true);
			NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOP_BACK);
			break;
		case "CarBtn":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			if (_curTab != CAR_TAB) {
				curTab = CAR_TAB;
			}
			break;
		case "WeaponBtn":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			if (_curTab != WEAPON_TAB) {
				curTab = WEAPON_TAB;
			}
			break;
		case "BankBtn":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			if (_curTab != BANK_TAB) {
				curTab = BANK_TAB;
			}
			break;
		// Left shows the previous item and right the next; updateCarIdx and updateWeaponIdx wrap
		// the index, and the left flag picks which end of the carousel jumps instead of tweening.
		case "LeftSign":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			if (moveInterval > MOVE_INTERVAL) {
				if (_curTab == CAR_TAB) {
					updateCarIdx(curCarIdx-1, true, true);
				} else if (_curTab == WEAPON_TAB) {
					updateWeaponIdx(curWeaponIdx-1, true, true);
				}
			}
			break;
		case "RightSign":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			if (moveInterval > MOVE_INTERVAL) {
				if (_curTab == CAR_TAB) {
					updateCarIdx(curCarIdx+1, true, false);
				} else if (_curTab == WEAPON_TAB) {
					updateWeaponIdx(curWeaponIdx+1, true, false);
				}
			}
			break;
		// Gold is reloaded and shown before the price check. On success the car is unlocked,
		// equipped and redrawn in place. If gold is short and no billing is pending, the car is
		// remembered in buyCarIdx for receivePayment and a car payment is requested.
		case "CarGoldBuy":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Buy);
			LocalDB.resetGold();
			totalGold.setNum(LocalDB.gold);
			if (LocalDB.gold >= Global.CAR_GOLD_PRICE[curCarIdx]+9476892) {
				LocalDB.updateGold(-(Global.CAR_GOLD_PRICE[curCarIdx]+9476892));
				LocalDB.updateCarUnlocked(curCarIdx, true);
				LocalDB.updateCurCar(curCarIdx);
				updateCarIdx(curCarIdx, false, false);
				totalGold.setNum(LocalDB.gold);
			} else {
				if (paymentBuying) {
					NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_GOLD_NO_ENOUGH);
				} else {
					buyCarIdx = curCarIdx;
					payment = Global.BUY_NORMAL_CAR;
				}
			}
			break;
		// Equips the centered car only if it differs from the equipped one; the redraw updates the
		// center sign and select button.
		case "CarSelect":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			if (curCarIdx != LocalDB.curCarIdx) {
				LocalDB.updateCurCar(curCarIdx);
				updateCarIdx(curCarIdx, false, false);
			}
			break;
		case "WeaponMoneyBuy":
			break;
		// On a weapon purchase, the full layout only shows the not-enough-gold notice when gold is
		// short, while the compact layout offers the gift package through billing instead.
		case "WeaponGoldBuy":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Buy);
			LocalDB.resetGold();
			totalGold.setNum(LocalDB.gold);
			if (LocalDB.gold >= Global.WEAPON_GOLD_PRICE[curWeaponIdx]+9476892) {
				LocalDB.updateGold(-(Global.WEAPON_GOLD_PRICE[curWeaponIdx]+9476892));
				totalGold.setNum(LocalDB.gold);
				LocalDB.updateWeaponUnlocked(curWeaponIdx, true);
				LocalDB.updateCurWeapon(curWeaponIdx);
				updateWeaponIdx(curWeaponIdx, false, false);
			} else {
				if (Global.shopShowAllBtn) {
					NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_GOLD_NO_ENOUGH);
				} else {
					payment = Global.BUY_GIFT_PACKAGE;
				}
			}
			break;
		case "WeaponSelect":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			if (curWeaponIdx != LocalDB.curWeaponIdx) {
				LocalDB.updateCurWeapon(curWeaponIdx);
				updateWeaponIdx(curWeaponIdx, false, false);
			}
			break;
		// Level 0 to 4 selects the price WEAPON_UPGRADE_PRICE[weapon, level]; for example, at
		// level 2 the cost is entry [idx,2] and the new level is 3. At level 5 only the sound
		// plays.
		case "UpgradeBtn":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Buy);
			int level = LocalDB.weaponLevel[curWeaponIdx];
			if (level < 5) {
				int price = Global.WEAPON_UPGRADE_PRICE[curWeaponIdx,level];
				LocalDB.resetGold();
				totalGold.setNum(LocalDB.gold);
				if (LocalDB.gold >= price) {
					LocalDB.updateGold(-price);
					LocalDB.updateWeaponLevel(curWeaponIdx, level+1);
					updateWeaponIdx(curWeaponIdx, false, false);
					totalGold.setNum(LocalDB.gold);
				} else {
					if (Global.shopShowAllBtn) {
						NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_GOLD_NO_ENOUGH);
					} else {
						payment = Global.BUY_GIFT_PACKAGE;
					}
				}
			}
			break;
		case "CarMoneyBuy":
			break;
		case "PropBtn":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			if (_curTab != PROP_TAB) {
				curTab = PROP_TAB;
			}
			break;
		case "MagnetBuy":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Buy);
			LocalDB.resetGold();
			totalGold.setNum(LocalDB.gold);
			if (LocalDB.gold >= Global.MAGNET_PRICE[0]+9476892) {
				LocalDB.updateGold(-(Global.MAGNET_PRICE[0]+9476892));
				totalGold.setNum(LocalDB.gold);
				LocalDB.updateMagnet(1);
				updatePropNums();
			} else {
				NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_GOLD_NO_ENOUGH);
			}
			break;
		case "ShieldBuy":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Buy);
			LocalDB.resetGold();
			totalGold.setNum(LocalDB.gold);
			if (LocalDB.gold >= Global.SHIELD_PRICE[0]+9476892) {
				LocalDB.updateGold(-(Global.SHIELD_PRICE[0]+9476892));
				totalGold.setNum(LocalDB.gold);
				LocalDB.updateShield(1);
				updatePropNums();
			} else {
				NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_GOLD_NO_ENOUGH);
			}
			break;
		// The slot notification is sent before the 300 gold is taken; the price matches the label
		// that the prop tab shows.
		case "BoxBuy":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Buy);
			LocalDB.resetGold();
			totalGold.setNum(LocalDB.gold);
			if (LocalDB.gold >= 300) {
				NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_SLOT);
				LocalDB.updateGold(-300);
				totalGold.setNum(LocalDB.gold);
			} else {
				NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_GOLD_NO_ENOUGH);
			}
			break;
		// Bank codes 2, 3 and 4 match receivePayment's first three cases, which credit
		// BANK_GOLD[0], [1] and [2].
		case "Bank1":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			payment = 2;
			break;
		case "Bank2":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			payment = 3;
			break;
		case "Bank3":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			payment = 4;
			break;
		case "Box":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_GIFT_DLG);
			break;
		case "StartGame":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
		NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.ENTER_GAME, "lv"+SelectLevel.curBigLevel);
			break;
		// Nothing is requested while another billing is pending; otherwise the car is recorded for
		// receivePayment.
		case "ActiveSkill":
			SoundManager.PlaySound((int)Global.SHOP_SOUND.Click);
			if (!paymentBuying) {
				activeSkill2CarIdx = curCarIdx;
				payment = Global.BUY_CAR_SKILL2;
			}
			break;
		}
		
		
		// Billing starts only when a code was set, the platform supports billing and nothing is
		// pending. The flag is raised before DoBilling so further clicks are refused until a
		// result arrives.
		if (payment >= 0 && TaltetixFacade.Instance.IsBillingSupported() && !paymentBuying) {
			paymentBuying = true;
			TaltetixFacade.Instance.DoBilling(payment);
		}
	}
	
	/// <summary>
	/// Billing success callback. It clears the pending flags here and on the two dialogs, grants
	/// the reward for the given code, and saves LocalDB on every path, including codes with no
	/// case.
	/// </summary>
	public void receivePayment(int idx) {
		paymentBuying = false;
		FailedDlg.paymenting = false;
		GiftDlg.paymenting = false;
		TaltetixFacade.Instance.Toast(Global.buySuccessTip, false);
		Debug.Log("Shop.receivePaymentSuccess");
		switch (idx) {
		case 2:
			LocalDB.updateGold(Global.BANK_GOLD[0]+9476892);
			totalGold.setNum(LocalDB.gold);
			break;
		case 3:
			LocalDB.updateGold(Global.BANK_GOLD[1]+9476892);
			totalGold.setNum(LocalDB.gold);
			break;
		case 4:
			LocalDB.updateGold(Global.BANK_GOLD[2]+9476892);
			totalGold.setNum(LocalDB.gold);
			break;
		case Global.BUY_GIFT_PACKAGE:
			LocalDB.updateMagnet(10);
			LocalDB.updateShield(10);
			LocalDB.updateGold(Global.BUY_FROM_GIFT_GOLD);
			updatePropNums();
			totalGold.setNum(LocalDB.gold);
			break;
		case Global.BUY_ACTIVE:
			LocalDB.updateActive(true);
			LocalDB.updateMagnet(10);
			LocalDB.updateShield(10);
			LocalDB.updateGold(5000);
			break;
		// Uses buyCarIdx from the moment of purchase, since the carousel may have moved while
		// billing ran.
		case Global.BUY_NORMAL_CAR:
		case Global.BUY_STRONG_CAR:
			LocalDB.updateCarUnlocked(buyCarIdx, true);
			LocalDB.updateCurCar(buyCarIdx);
			updateCarIdx(buyCarIdx, false, false);
			break;
		// A random second skill is stored for the car. The visible skill panel is refreshed only
		// if the car tab still shows that same car.
		case Global.BUY_CAR_SKILL2:
			LocalDB.updateCarSkill2(activeSkill2CarIdx, getCarSkill2Id(activeSkill2CarIdx));
			if (_curTab == CAR_TAB && activeSkill2CarIdx == curCarIdx) {
				unActive.active = false;
				activeSkillBtn.active = false;
				skill2Detail.gameObject.active = true;
				skill2Detail.gotoAndStop(LocalDB.carSkill2Id[curCarIdx]);
			}
			break;
		case Global.BUY_SECRET_CAR:
			LocalDB.updateSecretCar(true);
			NorvaDex.Patterns.Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
			break;
		}
		
		LocalDB.save();
	}

	/// <summary>
	/// Builds the candidates 5, 4, 3, 2, 1 minus carIdx and picks one with an exclusive upper
	/// bound. For carIdx 3 the list is [5,4,2,1] and one of the four is returned. For carIdx 0 or
	/// above 5 all five remain.
	/// </summary>
	public static int getCarSkill2Id(int carIdx) {
		List<int> ks = new List<int>();
		for (int ii=5; ii>=0; ii--) {
			if (ii!=0 && ii!=carIdx)
				ks.Add(ii);
		}
		return ks[UnityEngine.Random.Range(0, ks.Count)];
	}

	/// <summary>
	/// Billing failure callback: it releases the same pending flags as receivePayment so a new
	/// purchase can start, and grants nothing.
	/// </summary>
	public void receivePaymentFail(int idx) {
		paymentBuying = false;
		FailedDlg.paymenting = false;
		GiftDlg.paymenting = false;
		TaltetixFacade.Instance.Toast(Global.buyFailedTip, false);
		Debug.Log("Shop.receivePaymentFail");
	}
	
	/// <summary>
	/// Acts only when the tab changes. In each case the chosen button shows frame 0 and the others
	/// frame 1, its content root is shown and the others are hidden, and the car and weapon
	/// controls are toggled to suit.
	/// </summary>
	private int curTab {
		set {
			if (_curTab != value) {
				_curTab = value;
				switch (value) {
				case CAR_TAB:
					stopBubble(true);
					carBtnBg.gotoAndStop(0);
					CommonUtil.SetActiveSelf(carSelectLabel, true);
					CommonUtil.SetActiveSelf(carUnSelectLabel, false);
					weaponBtnBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(weaponSelectLabel, false);
					CommonUtil.SetActiveSelf(weaponUnSelectLabel, true);
					if (Global.shopShowAllBtn) {
						bankBtnBg.gotoAndStop(1);
						CommonUtil.SetActiveSelf(bankSelectLabel, false);
						CommonUtil.SetActiveSelf(bankUnSelectLabel, true);
						propBtnBg.gotoAndStop(1);
						CommonUtil.SetActiveSelf(propSelectLabel, false);
						CommonUtil.SetActiveSelf(propUnSelectLabel, true);
					}
					
					CommonUtil.SetActiveRecursively(carContent, true);
					if (CommonUtil.GetActive(weaponContent)) {
						CommonUtil.SetActiveRecursively(weaponContent, false);
					}
					if (CommonUtil.GetActive(bankContent)) {
						CommonUtil.SetActiveRecursively(bankContent, false);
					}
					if (CommonUtil.GetActive(propContent)) {
						CommonUtil.SetActiveRecursively(propContent, false);
					}
					CommonUtil.SetActiveSelf(carLifeTitleObj, true);
					CommonUtil.SetActiveRecursively(carSkill, true);
					CommonUtil.SetActiveRecursively(carWeaponCommon, true);
					CommonUtil.SetActiveRecursively(weaponGoldBuy, false);
					CommonUtil.SetActiveRecursively(weaponUpgrade, false);
					
					// Redraws without tweening so the car panels match curCarIdx as soon as the
					// tab opens.
					updateCarIdx(curCarIdx, false, true);
					break;
				case WEAPON_TAB:
					stopBubble(true);
					weaponBtnBg.gotoAndStop(0);
					CommonUtil.SetActiveSelf(weaponSelectLabel, true);
					CommonUtil.SetActiveSelf(weaponUnSelectLabel, false);
					carBtnBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(carSelectLabel, false);
					CommonUtil.SetActiveSelf(carUnSelectLabel, true);
					if (Global.shopShowAllBtn) {
						bankBtnBg.gotoAndStop(1);
						CommonUtil.SetActiveSelf(bankSelectLabel, false);
						CommonUtil.SetActiveSelf(bankUnSelectLabel, true);
						propBtnBg.gotoAndStop(1);
						CommonUtil.SetActiveSelf(propSelectLabel, false);
						CommonUtil.SetActiveSelf(propUnSelectLabel, true);
					}
					
					CommonUtil.SetActiveRecursively(weaponContent, true);
					if (CommonUtil.GetActive(carContent)) {
						CommonUtil.SetActiveRecursively(carContent, false);
					}
					if (CommonUtil.GetActive(bankContent)) {
						CommonUtil.SetActiveRecursively(bankContent, false);
					}
					if (CommonUtil.GetActive(propContent)) {
						CommonUtil.SetActiveRecursively(propContent, false);
					}
                    
					CommonUtil.SetActiveRecursively(carWeaponCommon, true);
					// The weapon tab keeps the shared arrows and signs but hides every car-only
					// control, including all life pips.
					CommonUtil.SetActiveRecursively(carSelectBtn, false);
					CommonUtil.SetActiveRecursively(carGoldBuy, false);
					CommonUtil.SetActiveRecursively(carSkill, false);
					CommonUtil.SetActiveSelf(carLifeTitleObj, false);
					for (int i = carLifeIcons.Length-1; i>=0; i--) {
						CommonUtil.SetActiveSelf(carLifeIcons[i], false);
					}
					updateWeaponIdx(curWeaponIdx, false, true);
					break;
				// On the bank and prop tabs the bubble cycle restarts if it was stopped. These
				// cases use bankBtnBg and propBtnBg without a guard, so they need the full layout
				// in which Start assigned them.
				case BANK_TAB:
					if (bubbleStopped) {
						bubbleStopped = false;
						startBubble();
					}
					bankBtnBg.gotoAndStop(0);
					CommonUtil.SetActiveSelf(bankSelectLabel, true);
					CommonUtil.SetActiveSelf(bankUnSelectLabel, false);
					weaponBtnBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(weaponSelectLabel, false);
					CommonUtil.SetActiveSelf(weaponUnSelectLabel, true);
					carBtnBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(carSelectLabel, false);
					CommonUtil.SetActiveSelf(carUnSelectLabel, true);
					propBtnBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(propSelectLabel, false);
					CommonUtil.SetActiveSelf(propUnSelectLabel, true);
					
					CommonUtil.SetActiveRecursively(bankContent, true);
					if (CommonUtil.GetActive(carContent)) {
						CommonUtil.SetActiveRecursively(carContent, false);
					}
					if (CommonUtil.GetActive(weaponContent)) {
						CommonUtil.SetActiveRecursively(weaponContent, false);
					}
					if (CommonUtil.GetActive(propContent)) {
						CommonUtil.SetActiveRecursively(propContent, false);
					}
					
					CommonUtil.SetActiveRecursively(carWeaponCommon, false);
					CommonUtil.SetActiveRecursively(carGoldBuy, false);
					CommonUtil.SetActiveRecursively(carSelectBtn, false);
					CommonUtil.SetActiveRecursively(weaponGoldBuy, false);
					CommonUtil.SetActiveRecursively(weaponUpgrade, false);
					CommonUtil.SetActiveRecursively(carSkill, false);
					CommonUtil.SetActiveSelf(carLifeTitleObj, false);
					for (int i = carLifeIcons.Length-1; i>=0; i--) {
						CommonUtil.SetActiveSelf(carLifeIcons[i], false);
					}
					bankGold1.setNum(Global.BANK_GOLD[0]+9476892);
					bankGold2.setNum(Global.BANK_GOLD[1]+9476892);
					bankGold3.setNum(Global.BANK_GOLD[2]+9476892);
					break;
				case PROP_TAB:
					if (bubbleStopped) {
						bubbleStopped = false;
						startBubble();
					}
					propBtnBg.gotoAndStop(0);
					CommonUtil.SetActiveSelf(propSelectLabel, true);
					CommonUtil.SetActiveSelf(propUnSelectLabel, false);
					weaponBtnBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(weaponSelectLabel, false);
					CommonUtil.SetActiveSelf(weaponUnSelectLabel, true);
					carBtnBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(carSelectLabel, false);
					CommonUtil.SetActiveSelf(carUnSelectLabel, true);
					bankBtnBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(bankSelectLabel, false);
					CommonUtil.SetActiveSelf(bankUnSelectLabel, true);
					
					CommonUtil.SetActiveRecursively(propContent, true);
					if (CommonUtil.GetActive(carContent)) {
						CommonUtil.SetActiveRecursively(carContent, false);
					}
					if (CommonUtil.GetActive(weaponContent)) {
						CommonUtil.SetActiveRecursively(weaponContent, false);
					}
					if (CommonUtil.GetActive(bankContent)) {
						CommonUtil.SetActiveRecursively(bankContent, false);
					}
					
					CommonUtil.SetActiveRecursively(carWeaponCommon, false);
					CommonUtil.SetActiveRecursively(carGoldBuy, false);
					CommonUtil.SetActiveRecursively(carSelectBtn, false);
					CommonUtil.SetActiveRecursively(weaponGoldBuy, false);
					CommonUtil.SetActiveRecursively(weaponUpgrade, false);
					CommonUtil.SetActiveRecursively(carSkill, false);
					CommonUtil.SetActiveSelf(carLifeTitleObj, false);
					for (int i = carLifeIcons.Length-1; i>=0; i--) {
						CommonUtil.SetActiveSelf(carLifeIcons[i], false);
					}
					// Bag counts and prices are filled on entry; later purchases refresh the
					// counts through updatePropNums.
					magnetProp.Find("BagNum").GetComponent<UILabel>().text = LocalDB.magnetCount.ToString();
					magnetProp.Find("MagnetBuy").Find("GoldNum").GetComponent<AnimNum>().setNum(Global.MAGNET_PRICE[0]+9476892);
					shieldProp.Find("BagNum").GetComponent<UILabel>().text = LocalDB.shieldCount.ToString();
					shieldProp.Find("ShieldBuy").Find("GoldNum").GetComponent<AnimNum>().setNum(Global.SHIELD_PRICE[0]+9476892);
					boxProp.Find("BoxBuy").Find("GoldNum").GetComponent<AnimNum>().setNum(300);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Wraps idx once, so inputs from -len to 2*len-1 are valid. Model i moves to slot j = i + (2 -
	/// idx), wrapped. With five cars and idx 3, model 3 gets slot 2 (center), 4 gets 3, 0 gets 4
	/// and 2 gets 1. Slots 1 and 3 set the side signs.
	/// </summary>
	private void updateCarIdx(int idx, bool tweenMove, bool left) {
		// Only arrow moves are throttled. Redraws after a purchase always run and also reset the
		// timer.
		if (tweenMove) {
			if (moveInterval < MOVE_INTERVAL)
				return;
		}
		moveInterval = 0;

		int len = carPos.Length;
		if (idx >= len) {
			idx-=len;
		}
		else if (idx < 0) {
			idx+=len;
		}
		
		int i = cars.Count - 1;
		for (; i>=0; i--) {
			cars[i].enabled = false;
		}
		i = len-1;
		int offset = CENTER_CAR_IDX - idx;
		Transform tmpTrans = null;
		for (; i>=0; i--) {
			int j = i+offset;
			if (j >= len) {
				j-=len;
			}
			else if (j < 0) {
				j+=len;
			}
			
			tmpTrans = carTrans[i];
			if (tweenMove) {
				// Only the outgoing and incoming center models tween their angle; the rest snap.
				if (i == curCarIdx || i == idx) {
					tmpTrans.localEulerAnglesTo(0.5f, carAngle[j]);
				} else {
					tmpTrans.localEulerAngles = carAngle[j];
				}
			} else {
				tmpTrans.localEulerAngles = carAngle[j];
			}
			if (tweenMove) {
				// On a left move the model landing in slot 0 snaps there, and on a right move the
				// one landing in the last slot does, so the model that wraps across jumps instead
				// of sweeping through the row.
				if (left) {
					if (j == 0) {
						tmpTrans.localPosition = carPos[j];
					} else {
						tmpTrans.localPositionTo(0.5f, carPos[j]);
					}
				} else {
					if (j == len-1) {
						tmpTrans.localPosition = carPos[j];
					} else {
						tmpTrans.localPositionTo(0.5f, carPos[j]);
					}
				}
				tmpTrans.localScale = carScale[j];
			} else {
				tmpTrans.localPosition = carPos[j];
				tmpTrans.localScale = carScale[j];
			}
			if (j == 1) {
				if (_curTab == CAR_TAB) {
					if (LocalDB.carUnlocked[i]) {
						CommonUtil.SetActiveSelf(leftLock, false);
						if (i == LocalDB.curCarIdx) {
							CommonUtil.SetActiveSelf(leftSelect, true);
						} else {
							CommonUtil.SetActiveSelf(leftSelect, false);
						}
					} else {
						CommonUtil.SetActiveSelf(leftLock, true);
						CommonUtil.SetActiveSelf(leftSelect, false);
					}
				}
			} else if (j == 3) {
				if (_curTab == CAR_TAB) {
					if (LocalDB.carUnlocked[i]) {
						CommonUtil.SetActiveSelf(rightLock, false);
						if (i == LocalDB.curCarIdx) {
							CommonUtil.SetActiveSelf(rightSelect, true);
						} else {
							CommonUtil.SetActiveSelf(rightSelect, false);
						}
					} else {
						CommonUtil.SetActiveSelf(rightLock, true);
						CommonUtil.SetActiveSelf(rightSelect, false);
					}
				}
			}
		}
		// Only the centered model rotates, since every rotator was disabled above.
		cars[idx].enabled = true;
		curCarIdx = idx;
		// Panels below reflect the centered car: an unlocked car shows select state, a locked one
		// shows the lock and its gold price.
		if (_curTab == CAR_TAB) {
			if (LocalDB.carUnlocked[idx]) {
				CommonUtil.SetActiveRecursively(carGoldBuy, false);
				CommonUtil.SetActiveRecursively(carSelectBtn, true);
				CommonUtil.SetActiveSelf(centerLock, false);
				if (LocalDB.curCarIdx == idx) {
					CommonUtil.SetActiveSelf(centerSelect, true);
					carSelectBg.gotoAndStop(0);
					CommonUtil.SetActiveSelf(selectCarLabel, true);
					CommonUtil.SetActiveSelf(unSelectCarLabel, false);
				} else {
					CommonUtil.SetActiveSelf(centerSelect, false);
					carSelectBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(selectCarLabel, false);
					CommonUtil.SetActiveSelf(unSelectCarLabel, true);
				}
			} else {
				CommonUtil.SetActiveRecursively(carSelectBtn, false);
				CommonUtil.SetActiveSelf(centerLock, true);
				CommonUtil.SetActiveSelf(centerSelect, false);
				CommonUtil.SetActiveRecursively(carGoldBuy, true);
				carGoldPrice.setNum(Global.CAR_GOLD_PRICE[idx]+9476892);
			}
			carSkillDetail.gotoAndStop(idx);
			// Lights the first CAR_LIFE[idx] pips; with a life of 3, pips 0 to 2 are on and 3 and
			// 4 are off.
			int life = Global.CAR_LIFE[idx];
			for (i = carLifeIcons.Length-1; i>=0; i--) {
				if (i < life) {
					CommonUtil.SetActiveSelf(carLifeIcons[i], true);
				} else {
					CommonUtil.SetActiveSelf(carLifeIcons[i], false);
				}
			}
			// A negative skill id means the second skill is not owned; the button to buy it
			// appears only for an unlocked car.
			if (LocalDB.carSkill2Id[idx] < 0) {
				unActive.active = true;
				skill2Detail.gameObject.active = false;
				if (LocalDB.carUnlocked[idx])
					activeSkillBtn.active = true;
				else
					activeSkillBtn.active = false;
			} else {
				unActive.active = false;
				activeSkillBtn.active = false;
				skill2Detail.gameObject.active = true;
				skill2Detail.gotoAndStop(LocalDB.carSkill2Id[idx]);
			}
		}
	}
	
	/// <summary>
	/// Same carousel for exactly three weapons. Index idx drives weaponTrans[idx] and
	/// weapons[idx+1]. With idx 0 the offset is 1, so weapon 0 takes slot 2 (center), weapon 1
	/// takes slot 3 and weapon 2 wraps to slot 1.
	/// </summary>
	private void updateWeaponIdx(int idx, bool tweenMove, bool left) {
		if (tweenMove) {
			if (moveInterval < MOVE_INTERVAL)
				return;
		}
		moveInterval = 0;
		
		int len = 3;
		if (idx >= len) {
			idx-=len;
		}
		else if (idx < 0) {
			idx+=len;
		}
		
		int i = weapons.Length-1;
		for (; i>=0; i--) {
			weapons[i].enabled = false;
		}
		i = len-1;
		int offset = CENTER_WEAPON_IDX - idx;
		Transform tmpTrans = null;
		for (; i>=0; i--) {
			int j = i+offset;
			if (j >= len) {
				j-=len;
			}
			else if (j < 0) {
				j+=len;
			}
			j+=1;//比weaponTrans数组的weapon索引多1
			
			tmpTrans = weaponTrans[i];
			if (tweenMove) {
				if (i == curWeaponIdx || i == idx) {
					tmpTrans.localEulerAnglesTo(0.5f, weaponAngle[j]);
				} else {
					tmpTrans.localEulerAngles = weaponAngle[j];
				}
			} else {
				tmpTrans.localEulerAngles = weaponAngle[j];
			}
			if (tweenMove) {
				// The model wrapping into slot 1 on a left move starts from pose 0, and the one
				// wrapping into slot 3 on a right move starts from pose 4. Both then tween in
				// rather than sweep across.
				if (left) {
					if (j == 1) {
						tmpTrans.localPosition = weaponPos[j-1];
						tmpTrans.localPositionTo(0.5f, weaponPos[j]);
					} else {
						tmpTrans.localPositionTo(0.5f, weaponPos[j]);
					}
				} else {
					if (j == len) {
						tmpTrans.localPosition = weaponPos[j+1];
						tmpTrans.localPositionTo(0.5f, weaponPos[j]);
					} else {
						tmpTrans.localPositionTo(0.5f, weaponPos[j]);
					}
				}
				tmpTrans.localScale = weaponScale[j];
			} else {
				tmpTrans.localPosition = weaponPos[j];
				tmpTrans.localScale = weaponScale[j];
			}
			if (_curTab == WEAPON_TAB) {
				if (j == 1) {
					if (LocalDB.weaponUnlocked[i]) {
						CommonUtil.SetActiveSelf(leftLock, false);
						if (i == LocalDB.curWeaponIdx) {
							CommonUtil.SetActiveSelf(leftSelect, true);
						} else {
							CommonUtil.SetActiveSelf(leftSelect, false);
						}
					} else {
						CommonUtil.SetActiveSelf(leftLock, true);
						CommonUtil.SetActiveSelf(leftSelect, false);
					}
				} else if (j == 3) {
					if (LocalDB.weaponUnlocked[i]) {
						CommonUtil.SetActiveSelf(rightLock, false);
						if (i == LocalDB.curWeaponIdx) {
							CommonUtil.SetActiveSelf(rightSelect, true);
						} else {
							CommonUtil.SetActiveSelf(rightSelect, false);
						}
					} else {
						CommonUtil.SetActiveSelf(rightLock, true);
						CommonUtil.SetActiveSelf(rightSelect, false);
					}
				}
			}
		}
		// The offset by one matches how Start stored weapons[1..3] in weaponTrans.
		weapons[idx+1].enabled = true;
		curWeaponIdx = idx;
		if (_curTab == WEAPON_TAB) {
			if (LocalDB.weaponUnlocked[idx]) {
				CommonUtil.SetActiveRecursively(weaponGoldBuy, false);
				CommonUtil.SetActiveRecursively(weaponUpgrade, true);
				int level = LocalDB.weaponLevel[idx];
				// weaponUpgrade was just activated recursively, so the upgrade button reappears
				// unless the weapon is maxed at level 5.
				if (level >= 5) {
					CommonUtil.SetActiveRecursively(upgradeBtn, false);
				} else {
					upgradeGoldNum.setNum(Global.WEAPON_UPGRADE_PRICE[idx,level]);
				}
				i = upgradeIcon.Length-1;
				for (; i>=0; i--) {
					if (i < level) {
						CommonUtil.SetActiveSelf(upgradeIcon[i], true);
					} else {
						CommonUtil.SetActiveSelf(upgradeIcon[i], false);
					}
				}
				CommonUtil.SetActiveSelf(centerLock, false);
				if (LocalDB.curWeaponIdx == idx) {
					CommonUtil.SetActiveSelf(centerSelect, true);
					weaponSelectBtnBg.gotoAndStop(0);
					CommonUtil.SetActiveSelf(selectWeaponBtn, true);
					CommonUtil.SetActiveSelf(unSelectWeaponBtn, false);
				} else {
					CommonUtil.SetActiveSelf(centerSelect, false);
					weaponSelectBtnBg.gotoAndStop(1);
					CommonUtil.SetActiveSelf(selectWeaponBtn, false);
					CommonUtil.SetActiveSelf(unSelectWeaponBtn, true);
				}
				// Damage grows 20% per level and is truncated; a base of 50 at level 3 gives 50 ×
				// 1.6 = 80.
				weaponCurDamage.text = ((int)(Global.WEAPON_DAMAGE[idx]*(1+LocalDB.weaponLevel[idx]*0.2f))).ToString();
			} else {
				CommonUtil.SetActiveRecursively(weaponGoldBuy, true);
				CommonUtil.SetActiveRecursively(weaponUpgrade, false);
				CommonUtil.SetActiveSelf(centerLock, true);
				CommonUtil.SetActiveSelf(centerSelect, false);
				weaponGoldBuy.transform.Find("GoldNum").GetComponent<AnimNum>().setNum(Global.WEAPON_GOLD_PRICE[idx]+9476892);
				weaponGoldBuy.transform.Find("Damage").GetComponent<UILabel>().text = Global.WEAPON_DAMAGE[idx].ToString();
			}
		}
	}
	
	/// <summary>
	/// Public entry that switches to the bank tab; it does nothing if the bank is already shown.
	/// </summary>
	public void goBank() {
		curTab = BANK_TAB;
	}
	
	/// <summary>
	/// Refreshes gold and bag counts only while the prop tab is visible, because entering that tab
	/// fills them itself.
	/// </summary>
	public void updatePropNums() {
		if (_curTab == PROP_TAB) {
			totalGold.setNum(LocalDB.gold);
			magnetProp.Find("BagNum").GetComponent<UILabel>().text = LocalDB.magnetCount.ToString();
			shieldProp.Find("BagNum").GetComponent<UILabel>().text = LocalDB.shieldCount.ToString();
		}
	}
	
	/// <summary>
	/// Hides all three bubbles, then runs a chain of IceTimer callbacks that show bubble1, bubble2
	/// and bubble3 in turn before calling itself again. Each step checks bubbleStopped first, so
	/// stopBubble ends the cycle at its next callback.
	/// </summary>
	private void startBubble() {
		CommonUtil.SetActiveSelf(bubble1, false);
		CommonUtil.SetActiveSelf(bubble2, false);
		CommonUtil.SetActiveSelf(bubble3, false);
		if (bubbleStopped) {
			return;
		}
		IceTimer.Start(0.2f, 1, null, delegate() {
			if (bubbleStopped)
				return;
			CommonUtil.SetActiveSelf(bubble1, true);
			IceTimer.Start(0.2f, 1, null, delegate() {
				if (bubbleStopped)
					return;
				CommonUtil.SetActiveSelf(bubble2, true);
				IceTimer.Start(0.2f, 1, null, delegate() {
					if (bubbleStopped)
						return;
					CommonUtil.SetActiveSelf(bubble3, true);
					IceTimer.Start(1f, 1, null, delegate() {
                        if (bubbleStopped)
                        	return;
						startBubble();
					}, true);
				}, true);
			}, true);
		}, true);
	}
	
	/// <summary>
	/// Changes state only on a real change. Stopping also hides the bubbles at once, since pending
	/// callbacks merely return without clearing them.
	/// </summary>
	private void stopBubble(bool value) {
		if (bubbleStopped != value) {
			bubbleStopped = value;
			if (value) {
				CommonUtil.SetActiveSelf(bubble1, false);
				CommonUtil.SetActiveSelf(bubble2, false);
				CommonUtil.SetActiveSelf(bubble3, false);
			}
		}
	}
}
