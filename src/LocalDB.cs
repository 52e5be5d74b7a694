/*
 * Keeps the player's progress in static fields and mirrors changes into Unity's PlayerPrefs. Init
 * loads every value, forces the first car, weapon and scene to unlocked, and derives screen scale
 * factors; after that, later calls return at once. The update methods set a field and write its
 * key, and save flushes PlayerPrefs to disk. Gold has no field: the gold property reads and writes
 * PlayerPrefs directly, storing value + SALT. totalStar also carries SALT, so it can be compared
 * with Global.SCENE_NEED_STAR.
 */
using UnityEngine;

public sealed class LocalDB {
    /// <summary>
    /// Added to stored gold and to totalStar, and reused by Global as PRICE_SALT. Gold of 300 is
    /// stored as 300 + SALT and read back by subtracting SALT.
    /// </summary>
    public const int SALT = -9476892;

    private LocalDB () {

    }

    /// <summary>
    /// PlayerPrefs key names. Per-level and per-item keys append the indices as text, e.g. "star" +
    /// 1 + 4 gives "star14".
    /// </summary>
    private const string GOLD = "gold";
    private const string BIG_LEVEL = "bigLevel";
    private const string SUB_LEVEL = "subLevel";
    private const string LEVEL_STAR = "star";
    private const string LEVEL_PERFECT = "perfect";
    private const string LEVEL_SCORE = "score";
    private const string USE_GRAVITY = "gravity";
    private const string CAR_UNLOCK = "carUnlock";
    private const string WEAPON_UNLOCK = "weaponUnlock";
    private const string CURRENT_CAR = "currentCar";
    private const string CURRENT_WEAPON = "currentWeapon";
    private const string WEAPON_LEVEL = "weaponLevel";
    private const string SHIELD = "shield";
    private const string MAGNET = "magnet";
    private const string REVIEWED = "review";
    private const string SLOT = "slot";
    private const string GAME_ACTIVE = "active";
    private const string FIRST_PLAY = "firstPlay";
    private const string CHANGE_DATA_WAY = "changeDataWay";
    private const string SHOW_SECRET_CAR = "shopShowSecretCar";
    private const string CAR_ACTIVE_SKILL2 = "carActiveSkill2";
    /// <summary>
    /// Set during Init so loading happens once; getHasInit exposes it.
    /// </summary>
    private static bool _hasInit = false;
    /// <summary>
    /// After Init, holds the sum of all level stars plus SALT, not the plain count.
    /// </summary>
    public static int totalStar = 0;
    public static int maxBigLevel = 0;
    public static int maxSubLevel = 0;
    /// <summary>
    /// Indexed [scene, level slot], sized TOTAL_SCENE × 15. Init fills these, and the update
    /// methods keep them in step with PlayerPrefs.
    /// </summary>
    public static int[, ] levelStars = new int[Global.TOTAL_SCENE, Global.LEVEL_COLUMN * Global.LEVEL_ROW];
    public static int[, ] levelPerfect = new int[Global.TOTAL_SCENE, Global.LEVEL_COLUMN * Global.LEVEL_ROW];
    public static int[, ] levelScore = new int[Global.TOTAL_SCENE, Global.LEVEL_COLUMN * Global.LEVEL_ROW];
    public static bool useGravitySensor = true;
    public static bool[] carUnlocked = new bool[Global.TOTAL_CAR];
    public static bool[] weaponUnlocked = new bool[Global.TOTAL_WEAPON];
    /// <summary>
    /// Stays -1 until Init loads the stored index, which defaults to 0.
    /// </summary>
    public static int curWeaponIdx = -1;
    public static int curCarIdx = -1;
    public static int[] weaponLevel = new int[Global.TOTAL_WEAPON];
    /// <summary>
    /// Screen size divided by Global's 800×480 reference; stays 1.0 until Init runs.
    /// </summary>
    public static float scaleX = 1.0f;
    public static float scaleY = 1.0f;
    public static float mouseMoveRatio = 0.05f;
    public static int shieldCount = 0;
    public static int magnetCount = 0;
    public static int reviewed = 0;
    /// <summary>
    /// 0-1f
    /// </summary>
    public static float soundVolume = 1f;
    public static float musicVolume = 1f;
    public static bool[] sceneUnlocked = new bool[Global.TOTAL_SCENE];
    public static bool[, ] levelFirstSlot = new bool[Global.TOTAL_SCENE, Global.LEVEL_COLUMN * Global.LEVEL_ROW];
    public static bool firstPlay = true;
    public static bool shopShowSecretCar = false;
    /// <summary>
    /// Per car, -1 when no stored value exists.
    /// </summary>
    public static int[] carSkill2Id = new int[Global.TOTAL_CAR];

    /// <summary>
    /// Deletes every PlayerPrefs key but leaves the static fields as they are. Init will not reload
    /// them once _hasInit is set.
    /// </summary>
    public static void Clear() {
        PlayerPrefs.DeleteAll ();
    }

    public static void Init () {
        if (_hasInit) {
            return;
        }

        // Runs while CHANGE_DATA_WAY is still at its default and the offset gold reading is not
        // 300. It takes the raw stored integer (default 300) as the plain gold amount and writes
        // it back with SALT added. Setting CHANGE_DATA_WAY to 0 on the next line stops this from
        // running again.
        if (gold != 300 && PlayerPrefs.GetInt (CHANGE_DATA_WAY, 19870816) == 19870816) {
            gold = PlayerPrefs.GetInt (GOLD, 300);
        }
        PlayerPrefs.SetInt (CHANGE_DATA_WAY, 0);

        // Makes sure TaltetixConf is initialised; InitTaltetix waits on TaltetixConf.hasInit
        // before calling TaltetixFacade.Init.
        if (!TaltetixConf.hasInit) {
            TaltetixConf.Init (null);
        }

        _hasInit = true;

        // Example: a 1600×960 screen gives scaleX = scaleY = 2 and mouseMoveRatio = 0.025, so the
        // ratio shrinks as the screen widens.
        scaleX = (float) Screen.width / Global.SCR_WIDTH;
        scaleY = (float) Screen.height / Global.SCR_HEIGHT;
        mouseMoveRatio = 0.05f / scaleX;

        maxBigLevel = PlayerPrefs.GetInt (BIG_LEVEL, 0);
        maxSubLevel = PlayerPrefs.GetInt (SUB_LEVEL, 0);

        // Stored as 1 or 0; any positive value means true, and the default of 1 turns the sensor
        // on when no value is stored.
        useGravitySensor = PlayerPrefs.GetInt (USE_GRAVITY, 1) > 0 ? true : false;

        int i = 0, kTotal = Global.TOTAL_SCENE, j = 0, jTotal = Global.LEVEL_COLUMN * Global.LEVEL_ROW;
        int tmp = 0;
        totalStar = 0;

        // For each level, loads stars clamped to 3 so a larger stored value cannot inflate
        // totalStar. It also loads the perfect flag, the score and the slot flag. The slot flag
        // defaults to 1, so a level with no stored value gets levelFirstSlot true.
        for (; i < kTotal; ++i) {
            for (j = 0; j < jTotal; ++j) {
                tmp = PlayerPrefs.GetInt (LEVEL_STAR + i + j, 0);
                if (tmp > 3) {
                    tmp = 3;
                }
                levelStars[i, j] = tmp;
                totalStar += tmp;

                levelPerfect[i, j] = PlayerPrefs.GetInt (LEVEL_PERFECT + i + j, 0);
                levelScore[i, j] = PlayerPrefs.GetInt (LEVEL_SCORE + i + j, 0);

                tmp = PlayerPrefs.GetInt (SLOT + i + j, 1);
                if (tmp > 0) {
                    levelFirstSlot[i, j] = true;
                } else {
                    levelFirstSlot[i, j] = false;
                }
            }
        }

        // Adds the offset once after summing, so 30 earned stars become SALT + 30, the same form
        // as Global.SCENE_NEED_STAR[1].
        totalStar += SALT;

        curCarIdx = PlayerPrefs.GetInt (CURRENT_CAR, 0);
        curWeaponIdx = PlayerPrefs.GetInt (CURRENT_WEAPON, 0);

        // Writes car 0's unlock key before reading, so the first car is always unlocked, even with
        // no saved data; weapon 0 and scene 0 get the same treatment below.
        PlayerPrefs.SetInt (CAR_UNLOCK + 0, 1);
        i = carUnlocked.Length - 1;
        for (; i >= 0; --i) {
            if (PlayerPrefs.GetInt (CAR_UNLOCK + i, 0) == 0) {
                carUnlocked[i] = false;
            } else {
                carUnlocked[i] = true;
            }

            carSkill2Id[i] = PlayerPrefs.GetInt (CAR_ACTIVE_SKILL2 + i, -1);
        }

        PlayerPrefs.SetInt (WEAPON_UNLOCK + 0, 1);
        i = weaponUnlocked.Length - 1;
        for (; i >= 0; --i) {
            if (PlayerPrefs.GetInt (WEAPON_UNLOCK + i, 0) == 0) {
                weaponUnlocked[i] = false;
            } else {
                weaponUnlocked[i] = true;
            }
            weaponLevel[i] = PlayerPrefs.GetInt (WEAPON_LEVEL + i, 0);
        }

        magnetCount = PlayerPrefs.GetInt (MAGNET, 1);
        shieldCount = PlayerPrefs.GetInt (SHIELD, 1);

        reviewed = PlayerPrefs.GetInt (REVIEWED, 0);

        soundVolume = PlayerPrefs.GetFloat (Global.SOUND, 1);
        musicVolume = PlayerPrefs.GetFloat (Global.MUSIC, 1);
        
        PlayerPrefs.SetInt ("Scene0", 1);
        i = sceneUnlocked.Length - 1;
        for (; i >= 0; --i) {
            // kTotal is reused here as a temporary for the stored scene flag; any positive value
            // means unlocked.
            kTotal = PlayerPrefs.GetInt ("Scene" + i, 0);
            if (kTotal > 0) {
                sceneUnlocked[i] = true;
            } else {
                sceneUnlocked[i] = false;
            }
        }

        // Stored through bool.ToString as "True" or "False", which bool.Parse accepts; any other
        // string makes it throw FormatException.
        firstPlay = bool.Parse (PlayerPrefs.GetString (FIRST_PLAY, "true"));

        shopShowSecretCar = bool.Parse (PlayerPrefs.GetString (SHOW_SECRET_CAR, "false"));
    }

    /// <summary>
    /// The update methods only change PlayerPrefs in memory; this writes them to disk.
    /// </summary>
    public static void save() {
        PlayerPrefs.Save ();
    }

    /// <summary>
    /// Overwrites the stored maximum with the given level, in memory and in PlayerPrefs.
    /// </summary>
    public static void updateMaxBigLevel(int level) {
        maxBigLevel = level;
        PlayerPrefs.SetInt (BIG_LEVEL, level);
    }

    public static void updateMaxSubLevel(int level) {
        maxSubLevel = level;
        PlayerPrefs.SetInt (SUB_LEVEL, level);
    }

    /// <summary>
    /// Clamps star to at most 3, moves totalStar by the difference from the level's previous stars,
    /// and unlocks any scene whose threshold is reached. Example: raising a level from 1 to 3 stars
    /// adds 2; if that takes the total from SALT + 29 to SALT + 31, scene 1 unlocks. Scenes are
    /// only unlocked here, never locked again.
    /// </summary>
    public static void updateStar(int bigLevel, int subLevel, int star) {
        if (star > 3) {
            star = 3;
        }

        totalStar += (star - levelStars[bigLevel, subLevel]);
        levelStars[bigLevel, subLevel] = star;
        
        if (totalStar >= Global.SCENE_NEED_STAR[1]) {
            updateSceneUnlocked (1, true);
        }
        
        // Checks only the last SCENE_NEED_STAR entry, which with three scenes is scene 2.
        if (totalStar >= Global.SCENE_NEED_STAR[Global.SCENE_NEED_STAR.Length - 1]) {
            updateSceneUnlocked (Global.SCENE_NEED_STAR.Length - 1, true);
        }

        PlayerPrefs.SetInt (LEVEL_STAR + bigLevel + subLevel, star);
    }

    public static void updatePerfect(int bigLevel, int subLevel, int perfect) {
        levelPerfect[bigLevel, subLevel] = perfect;
        PlayerPrefs.SetInt (LEVEL_PERFECT + bigLevel + subLevel, perfect);
    }

    public static void updateScore(int bigLevel, int subLevel, int score) {
        levelScore[bigLevel, subLevel] = score;
        PlayerPrefs.SetInt (LEVEL_SCORE + bigLevel + subLevel, score);
    }

    /// <summary>
    /// Adds num to the stored gold, clamps at zero and writes back through the gold property. For
    /// example, 100 gold with num = -150 leaves 0.
    /// </summary>
    public static void updateGold (int num) {
        num += gold;

        if (num < 0) {
            num = 0;
        }
        gold = num;
    }

    public static void updateUseGravity(bool useGravity) {
        useGravitySensor = useGravity;
        PlayerPrefs.SetInt (USE_GRAVITY, useGravity ? 1 : 0);
    }

    public static void updateCurCar(int idx) {
        curCarIdx = idx;
        PlayerPrefs.SetInt (CURRENT_CAR, idx);
    }

    public static void updateCurWeapon(int idx) {
        curWeaponIdx = idx;
        PlayerPrefs.SetInt (CURRENT_WEAPON, idx);
    }

    /// <summary>
    /// Writes 1 or 0 under "carUnlock" + idx; Init reads any nonzero value as unlocked.
    /// </summary>
    public static void updateCarUnlocked(int idx, bool unlocked) {
        carUnlocked[idx] = unlocked;
        if (unlocked) {
            PlayerPrefs.SetInt (CAR_UNLOCK + idx, 1);
        } else {
            PlayerPrefs.SetInt (CAR_UNLOCK + idx, 0);
        }
    }

    public static void updateWeaponUnlocked(int idx, bool unlocked) {
        weaponUnlocked[idx] = unlocked;
        if (unlocked) {
            PlayerPrefs.SetInt (WEAPON_UNLOCK + idx, 1);
        } else {
            PlayerPrefs.SetInt (WEAPON_UNLOCK + idx, 0);
        }
    }

    public static void updateWeaponLevel(int weaponId, int level) {
        weaponLevel[weaponId] = level;
        PlayerPrefs.SetInt (WEAPON_LEVEL + weaponId, level);
    }

    /// <summary>
    /// Adds num to the stored count (default 1) rather than to magnetCount, clamps at zero and
    /// stores the result. updateShield works the same way with the shield key. Example: stored 1
    /// with num = -3 gives 0.
    /// </summary>
    public static void updateMagnet(int num) {
        magnetCount = num + PlayerPrefs.GetInt (MAGNET, 1);
        if (magnetCount < 0) {
            magnetCount = 0;
        }

        PlayerPrefs.SetInt (MAGNET, magnetCount);
    }

    public static void updateShield(int num) {
        shieldCount = num + PlayerPrefs.GetInt (SHIELD, 1);
        if (shieldCount < 0) {
            shieldCount = 0;
        }

        PlayerPrefs.SetInt (SHIELD, shieldCount);

    }

    public static void updateReview (int state) {
        reviewed = state;
        PlayerPrefs.SetInt (REVIEWED, state);
    }

    public static void updateSoundVolume (float value) {
        soundVolume = value;
        PlayerPrefs.SetFloat (Global.SOUND, value);
    }

    public static void updateMusicVolume (float value) {
        musicVolume = value;
        PlayerPrefs.SetFloat (Global.MUSIC, value);
    }

    public static void resetGold() {
        gold = PlayerPrefs.GetInt (GOLD, SALT + 300) - SALT;
    }

    public static void updateSceneUnlocked(int idx, bool unlocked) {
        sceneUnlocked[idx] = unlocked;
        PlayerPrefs.SetInt ("Scene" + idx, unlocked ? 1 : 0);
    }

    /// <summary>
    /// Writes 1 or 0; Init treats a missing key as 1.
    /// </summary>
    public static void updateLevelSlot(int bigLevel, int subLevel, bool first) {
        levelFirstSlot[bigLevel, subLevel] = first;
        if (first) {
            PlayerPrefs.SetInt (SLOT + bigLevel + subLevel, 1);
        } else {
            PlayerPrefs.SetInt (SLOT + bigLevel + subLevel, 0);
        }
    }

    /// <summary>
    /// resetMagnet and resetShield replace the in-memory count with the stored one, default 1.
    /// </summary>
    public static void resetMagnet() {
        magnetCount = PlayerPrefs.GetInt (MAGNET, 1);
    }

    public static void resetShield() {
        shieldCount = PlayerPrefs.GetInt (SHIELD, 1);
    }

    /// <summary>
    /// Kept only in PlayerPrefs. gameActive treats any positive value as active and a missing key
    /// as inactive.
    /// </summary>
    public static void updateActive(bool active) {
        if (active) {
            PlayerPrefs.SetInt (GAME_ACTIVE, 1);
        } else {
            PlayerPrefs.SetInt (GAME_ACTIVE, 0);
        }
    }

    public static bool gameActive() {
        if (PlayerPrefs.GetInt (GAME_ACTIVE, 0) > 0) {
            return true;
        }
        return false;
    }

    public static void updateFirstPlay(bool value) {
        firstPlay = value;
        PlayerPrefs.SetString (FIRST_PLAY, value.ToString ());
    }

    /// <summary>
    /// Has no backing field: each get reads PlayerPrefs and subtracts SALT, and each set adds SALT
    /// and writes. A missing key therefore reads as 300.
    /// </summary>
    public static int gold {
        get {
            return PlayerPrefs.GetInt (GOLD, SALT + 300) - SALT;
        }
        set {
            PlayerPrefs.SetInt (GOLD, value + SALT);
        }
    }

    public static bool getHasInit() {
        return _hasInit;
    }

    /// <summary>
    /// Whatever show is, car 5 is unlocked and made the current car; only shopShowSecretCar and its
    /// stored text depend on show.
    /// </summary>
    public static void updateSecretCar(bool show) {
        shopShowSecretCar = show;
        updateCarUnlocked(5, true);
        updateCurCar(5);

        PlayerPrefs.SetString (SHOW_SECRET_CAR, show.ToString ());
    }

    /// <summary>
    /// Stores a skill id per car under "carActiveSkill2" + idx; Init reads -1 when the key is
    /// missing.
    /// </summary>
    public static void updateCarSkill2(int idx, int skillId) {
        carSkill2Id[idx] = skillId;
        PlayerPrefs.SetInt (CAR_ACTIVE_SKILL2 + idx, skillId);
    }
}
