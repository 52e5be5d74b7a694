/*
 * Holds game-wide settings as static members of a class that cannot be instantiated. These cover
 * sound enums, per-level, per-car and per-weapon tables, shop prices, scene names, resource paths,
 * and a few mutable statics shared between scenes. Several prices and star thresholds are offset
 * by PRICE_SALT, the same constant LocalDB adds to stored gold and to its star total.
 * LocalDB.updateStar compares its offset star total against SCENE_NEED_STAR in that shifted space.
 * CheckPerformanceLevel classifies the device once and caches the result in PF_LV.
 */
using UnityEngine;
using System;

public sealed class Global {
    /// <summary>
    /// Compile-time copy of LocalDB.SALT. Subtracting it recovers the real amount, e.g.
    /// CAR_GOLD_PRICE[1] - PRICE_SALT = 10000.
    /// </summary>
    private const int PRICE_SALT = LocalDB.SALT;

    /// <summary>
    /// The private constructor blocks instantiation; every member is static or const.
    /// </summary>
    private Global() {
		   
	}
	
	/// <summary>
	/// Click is 0 and each later member counts up by one, so the names map to consecutive values
	/// from 0 to 19.
	/// </summary>
	public enum GAME_SOUND {
		Click = 0,
		Buy,
		Weapon1,
		Weapon2,
		Weapon3,
		GameComplete,
		GameFailed,
		Coin,
		GO321,
		Balloon,
		Explode,
		Go,
		Star1,
		Star2,
		Star3,
		ShieldBreak,
		SlotWin,
		Hurt,
		Dizzy,
		OtherProp,
	}
	
	public enum SELECT_LEVEL_SOUND {
		Click = 0,
		Buy
	}
	
	public enum MAIN_MENU_SOUND {
		Click = 0,
		Buy,
		Exit
	}
	
	public enum SHOP_SOUND {
		Click = 0,
		Buy,
		SlotWin,
	}

    /// <summary>
    /// Mutable statics that live on the class and so keep their values across scene loads;
    /// shopFromScene starts as MAIN_MENU_SCENE.
    /// </summary>
    public static bool firstLoading = true;
    public static string shopFromScene = MAIN_MENU_SCENE;
    public static bool shopShowAllBtn = true;

	/// <summary>
	/// Holds 45 entries, matching TOTAL_SCENE × LEVEL_COLUMN × LEVEL_ROW = 3 × 5 × 3. The first
	/// four are 90, the next eight 95, and the rest 100.
	/// </summary>
	public static readonly int[] LEVEL_CAR_SPEED = new int[] {
		                                                    90, 90, 90, 90, 95, 95, 95, 95, 95, 95, 95, 95, 100, 100, 100, 
		                                                    100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 
		                                                    100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 
		                                                    100, 100, 100, 100
	                                                    };
	
	/// <summary>
	/// Also 45 entries, one per level slot, with values from 30 to 45.
	/// </summary>
	public static readonly int[] LEVEL_SUGAR_COUNT = new int[] {
		                                                    36, 34, 30, 32, 35, 30, 34, 36, 35, 31, 32, 31, 36, 37, 39, 
		                                                    33, 40, 33, 32, 38, 45, 39, 44, 39, 33, 45, 39, 42, 34, 37, 
		                                                    43, 40, 36, 36, 45, 39, 42, 40, 37, 43, 34, 36, 36, 45, 39
	                                                    };
	
	public static float distance = 0;
	public static float score = 0;

	/// <summary>
	/// Adds value and clamps at zero. A RUN_MAN_REDUCE_SCORE of -200 on a score of 150 leaves 0,
	/// not -50.
	/// </summary>
	public static void updateScore(int value) {
		score += value;
		if (score < 0) {
			score = 0;
		}
	}

	/// <summary>
	/// SHOOT_INTERVAL and WEAPON_DAMAGE are parallel: entry i of each belongs to the same weapon,
	/// and both have TOTAL_WEAPON entries.
	/// </summary>
	public static readonly float[] SHOOT_INTERVAL = {
		0.25f, 0.5f, 0.65f
	};
	
	public static readonly int[] WEAPON_DAMAGE = {
		20, 80, 200
	};

    public static readonly Vector3 HELP_SCALE = new Vector3(205f, 164f, 1f);
	
	public static readonly int[] HELP_ICON_FRAME = {
		0, 1, 0, 1, 1, 1, 1, 0, 1, 1, 1, 1, 1, 1, 0, 1
	};
	
	public static readonly string[] FIRST_HELP_TITLE = new string[] {
		"CONTROL  CAR  BY  FINGER",
		"CONTROL  CAR  BY  GRAVITY"
	};

    public static float SHOW_FIRST_HELP_TIME = 8;

    /// <summary>
    /// Six entries, one per car (TOTAL_CAR). Index 0 is a plain 0; the others are offset, so car 3
    /// really costs (PRICE_SALT + 35000) - PRICE_SALT = 35000.
    /// </summary>
    public static readonly int[] CAR_GOLD_PRICE = {
		0, PRICE_SALT + 10000, PRICE_SALT + 20000, PRICE_SALT + 35000, PRICE_SALT + 40000, PRICE_SALT + 50000
	};
	
	/// <summary>
	/// Three entries, one per weapon; index 0 is a plain 0, as for cars.
	/// </summary>
	public static readonly int[] WEAPON_GOLD_PRICE = {
        0, PRICE_SALT + 8000, PRICE_SALT + 20000
	};
	
	/// <summary>
	/// Rows match TOTAL_WEAPON = 3 and columns TOTAL_WEAPON_LEVEL = 5. Unlike the purchase prices,
	/// these are plain amounts without PRICE_SALT.
	/// </summary>
	public static readonly int[,] WEAPON_UPGRADE_PRICE = {
		{ 300, 500, 1000, 2000, 4000 },
		{ 800, 1200, 2400, 4800, 9600 },
		{ 1000, 2000, 4000, 8000, 16000 }
	};

	/// <summary>
	/// Parallel to BANK_PRICE: gold bundle i pairs with price i. For example, bundle 1 gives 37500
	/// once PRICE_SALT is removed.
	/// </summary>
	public static readonly int[] BANK_GOLD = {
        PRICE_SALT + 10000, PRICE_SALT + 37500, PRICE_SALT + 72000
	};
	
	public static readonly float[] BANK_PRICE = {
		0.99f, 4.99f, 9.99f
	};

    /// <summary>
    /// One life count per car, six entries in the same order as CAR_GOLD_PRICE.
    /// </summary>
    public static readonly int[] CAR_LIFE = {
        3, 3, 4, 4, 5, 5
    };
	
	/// <summary>
	/// Six members in the same order as the six CAR_SKILL_DETAIL texts, so (int)skill indexes the
	/// matching text.
	/// </summary>
	public enum CAR_SKILL {
		NoSkill = 0,
		ExtraGoldPer20 = 1,
		ExtraScorePer50 = 2,
		NoFearBanana,
		FixHurt1,
		HaveShield
	}

    public static readonly string[] CAR_SKILL_DETAIL = {
        "STANDARD  CANDY  CAR",
        "GET  EXTRA  10%  MONEY",
        "DESTROY  OBJECT  WILL\nEXTRALY  GET  50%  SCORES",
        "DO  NOT  FAINT  WHEN\nEATING  BANANA  SKIN",
        "EACH  DESTROY  TO  PLAYER\nIS  FIXED  AS  1  POINT", 
        "THE  GAME  ITSELF\nBRINGS  A  FREE  SHIELD"
    };

    /// <summary>
    /// One threshold per scene, offset like LocalDB.totalStar. LocalDB.updateStar unlocks scene 1
    /// at 30 real stars and scene 2 at 70; scene 0 needs none.
    /// </summary>
    public static readonly int[] SCENE_NEED_STAR = {
        0, PRICE_SALT + 30, PRICE_SALT + 70        
    };

    public static string buySuccessTip = null;
    public static string buyFailedTip = null;
    public static string clearanceTitle = null;
    public static string clearanceContent = null;
    public static string aboutTitle = null;
    public static string aboutBtn = null;
    public static string aboutContent = null;

    /// <summary>
    /// MAGNET_PRICE pairs with MAGNET_COUNT, and SHIELD_PRICE with SHIELD_COUNT. Pack i of 1, 5 or
    /// 10 costs the offset amount at i, e.g. 5 magnets for 7000.
    /// </summary>
    public static readonly int[] MAGNET_PRICE = {
        PRICE_SALT + 1500, PRICE_SALT + 7000, PRICE_SALT + 13500
    };

    public static readonly int[] SHIELD_PRICE = {
        PRICE_SALT + 1800, PRICE_SALT + 8500, PRICE_SALT + 16500
    };

    public static readonly int[] MAGNET_COUNT = {
        1, 5, 10
    };

    public static readonly int[] SHIELD_COUNT = {
        1, 5, 10
    };

    /// <summary>
    /// A value of -1 means CheckPerformanceLevel has not classified the device yet.
    /// </summary>
    public static int PF_LV = -1;

    /// <summary>
    /// Detects only while PF_LV is negative, so later calls change nothing. Models containing
    /// iPhone, iPod or iPad get 1 at 512 MB or less and 2 above. Other devices get 2 with more than
    /// one processor; otherwise 0 up to 300 MB, 1 up to 600 MB, and 2 above. A single-core 512 MB
    /// device thus gets 1 (PL_NORMAL).
    /// </summary>
    public static void CheckPerformanceLevel() {
        if (PF_LV < 0) {
            string device = SystemInfo.deviceModel;
            int memSize = SystemInfo.systemMemorySize;
            if (device.Contains("iPhone") || device.Contains("iPod") || device.Contains("iPad")) {
                if (memSize <= 512) {
                    PF_LV = 1;
                } else {
                    PF_LV = 2;
                }
            } else {
                if (SystemInfo.processorCount <= 1) {
                    if (memSize <= 300) {
                        PF_LV = 0;
                    } else if (memSize <= 600) {
                        PF_LV = 1;
                    } else {
                        PF_LV = 2;
                    }
                } else {
                    PF_LV = 2;
                }
            }
        }
		
	}
    
    public const string moreUrl = "http://game.189.cn/";
    /// <summary>
    /// Distinct purchase identifiers.
    /// </summary>
    public const int BUY_ACTIVE = 1;
    public const int BUY_GOLD1 = 2;
    public const int BUY_GOLD2 = 3;
    public const int BUY_GOLD3 = 4;
    public const int BUY_GIFT_PACKAGE = 5;
    public const int BUY_NORMAL_CAR = 6;
	public const int BUY_STRONG_CAR = 77;
	public const int BUY_SECRET_CAR = 7;
    public const int BUY_CAR_SKILL2 = 8;
    // ********************  关卡变量  **********************
    public const int FRAME_RATE = 30;
    //----------------- Layer相关 -------------------------
    public const string PLAYER_CAR_PATH = "Cars/Car";
    public const string LAYER_CUBE = "Cube";
    public const string LAYER_CAR = "Player";
    // -----------------  游戏参数  ----------------------
    public const int TOTAL_LIFE = 5;
    public const int TOTAL_LIFE_SCORE = 30000;
    public const int SUGAR_SCORE = 500;
    public const float TOOL_LAST_TIME = 3f;
    public const int EVERY_DISTANCE_SCORE = 3;
    public const float REAL_3_SCORE_RATIO = 0.9f;
    public const float REAL_2_SCORE_RATIO = 0.6f;
    public const float TIP_SHOW_TIME = 3f;
    public const float FORCE_MAGNET_TIME = 20f;
    public const float FIRST_MAGNET_TIME = 10f;
    public const int TOOL_BUY_SHOW_LEVEL = 1;
    public const float TOOL_BUY_SHOW_TIME = 5f;
    public const int BUY_FROM_GIFT_GOLD = 100000;
    public const float BULLET_SPEED = 150f;
    // -------------------  辅助参数  ---------------------
    public const int SHOOT_BULLET_HELP_ID = 14;
    public const int MAGNET_HELP_ID = 100;
    public const int SHIELD_HELP_ID = 101;
    //-------------------  global channel  -------------------
    public const int TOTAL_CAR = 6;
    public const int TOTAL_WEAPON = 3;
    public const int TOTAL_WEAPON_LEVEL = 5;
    public const int UI_EFFECT_CAMERA_DEPATH = 50;
    public const int TOOL_EFFECT_CAMERA_DEPATH = 25;
    /// <summary>
    /// Offset like the shop prices: REVIVE_PRICE - PRICE_SALT is 5000 and SLOT_BOX_PRICE -
    /// PRICE_SALT is 300.
    /// </summary>
    public const int REVIVE_PRICE = PRICE_SALT + 5000;
    public const int SLOT_BOX_PRICE = PRICE_SALT + 300;
	public const string REVIEW_TIP = "THX FOR GIVING US REVIEW.\nYOU WILL GET THIS GAME FOREVER\nFREE AS REWARDS.";
	public const int RUN_MAN_REDUCE_SCORE = -200;
	public const int JUMP_MAN_REDUCE_SCORE = -200;

    // ------------------ global channel  ---------------
    public const int TOTAL_SCENE = 3;

    public const string SCENE_LOCK_TIP = "YOU  CAN  ALSO  USE  $";
	
	public const float UNLOCK_SCENE_PRICE = 0.99f;

	public const int TOTAL_SUGAR_SCORE = 30000;
	public const int FIRST_LEVEL_SPEED = 100;
	public const int FIRST_LEVEL_SUGAR = 32;

	public const string BULLET_NAME = "Bullet";
	public const string CAR_NAME = "Car";
    
    public const string SELECT_LEVEL_SCENE = "SelectLevel";
    public const string MAIN_MENU_SCENE = "MainMenu";
    public const string PAYMENT_SCENE = "Payment";
    public const string SHOP_SCENE = "Shop";

	public const float CIRCLE_SPEED = 50f;
    
    // ----------------------main scene -----------------------------
    
    public const string SCENE = "Scene";
	public const string ORNAMENT = "Ornament";
	public const string PROP = "Props";
	
	/// <summary>
	/// Reference resolution; LocalDB.Init divides the actual screen size by these to get scaleX and
	/// scaleY.
	/// </summary>
	public const float SCR_WIDTH  = 800;
	public const float SCR_HEIGHT = 480;

	public const string BODY_NAME = "Body";
	
	public const string START_SCENE = "Start";
	public const string END_SCENE = "End";
	
	public const string SCENE_PATH = "Scenes/";
	public const string SCENE1_PATH = "Scenes/Sand/";
	public const string SCENE2_PATH = "Scenes/Ice/";
	public const string SCENE3_PATH = "Scenes/Cake/";
	
	public const string ORNAMENT_PATH = "Ornament/";
	public const string PROP_PATH = "Props/";
	public const string INFO_SCENE_PATH = "Data/Scene/Scene";
	public const string INFO_ORNAMENT_PATH = "Data/Ornament/Ornament";
	public const string INFO_PROP_PATH = "Data/Prop/Props";
	
	public const string OREO_PATH = "Props/Oreo";
	public const string BOTTLE_PATH = "Props/Bottle";
    public const string CHANGE_EFFECT = "Effect/Variant";
    public const string BOMB_EFFECT = "Effect/TNTBoxBomb";
    public const string TOMATO_EFFECT = "Effect/TomatoBomb";
    
    public const string LEVEL_NAME = "lv";
    
    /// <summary>
    /// LEVEL_COLUMN × LEVEL_ROW = 15 level slots per scene. LocalDB sizes its per-level arrays from
    /// this product and TOTAL_SCENE.
    /// </summary>
    public const int LEVEL_COLUMN = 5;
    public const int LEVEL_ROW = 3;
    public const int TOTAL_LEVEL = 3;
    
    /// <summary>
    /// LocalDB also uses these as the PlayerPrefs keys for the sound and music volumes.
    /// </summary>
    public const string SOUND = "sound";
    public const string MUSIC = "music";

	/// <summary>
	/// The only values CheckPerformanceLevel stores in PF_LV.
	/// </summary>
	public const int PL_LOW = 0;
	public const int PL_NORMAL = 1;
	public const int PL_HIGH = 2;
}
