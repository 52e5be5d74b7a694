/*
 * Runs one level of the game in a Unity scene. On Awake it reads the chosen level and loads scene,
 * ornament and prop layouts from JSON resources. Pieces already in view are instantiated at once,
 * the rest are kept as pending info records, and then the player car is spawned. Each FixedUpdate,
 * once PlayerCar.isReady, it compares the camera and its Bg child against z thresholds: pieces
 * that fall behind are deactivated into reuse pools keyed by name, and pending records that come
 * into range are taken from a pool or instantiated. pause, resume, failed and revive tween the
 * camera and switch enabled and the static paused flags on PlayerCar and GameUI, with camComplete
 * and camUped keeping those tweens in step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using NorvaDex.Patterns;
using NorvaDex.Utils;

/// <summary>
/// 游戏运行逻辑
/// - 产生关卡
/// - 产生玩家小车
/// - 监听游戏进行过程中发送的相关事件,根据事件交互玩家小车以及障碍物通关等交互动作(PlayerCar的初始产生也在这里完成)
/// - 根据关卡推进,地图前进后退动态更新地图中的障碍物(回收不再需要的障碍物,初始化需要显示的障碍物)
/// </summary>
public class Game : MonoBehaviour 
{
	//场景轮回相关
	[HideInInspector]
	public List<Scene> scenes = new List<Scene>();                        //摄影机前景景区场景列表
	[HideInInspector]
	public List<Transform> ornaments = new List<Transform>();             //摄影机前景场景装饰列表
	[HideInInspector]
	public List<Item> items = new List<Item>();                           //摄影机前景道具列表
	/// <summary>
	/// Starts at -1 as a "not yet set" marker. initScenes sets it from the first scene resource
	/// that is neither Start nor End, and FixedUpdate builds all its recycle and spawn thresholds
	/// from it.
	/// </summary>
	private float sceneHalfLen = -1f;                                     //单个场景半长度
	[HideInInspector]
	public List<BaseInfo> sceneInfo = new List<BaseInfo>();              //场景场景信息(还未初始化的场景信息)
	[HideInInspector]
	public List<OrnamentInfo> ornamentInfo = new List<OrnamentInfo>();   //场景装饰物信息(还未初始化的场景装饰物信息)
	[HideInInspector]
	public List<ItemInfo> propInfo = new List<ItemInfo>();               //场景Item信息(还未初始化的场景Item信息)
	private Dictionary<string,Transform> sceneRes = new Dictionary<string, Transform>();           //场景资源池
	private Dictionary<string,Transform> ornamentRes = new Dictionary<string, Transform>();        //装饰物资源池
	private Dictionary<string,Transform> propRes = new Dictionary<string, Transform>();            //Item资源池
	/// <summary>
	/// These pools are keyed by GameObject name. Every instantiated piece is renamed to its
	/// resource name, so a recycled object is found again under the same name its info record uses.
	/// </summary>
	private Dictionary<string,List<Scene>> scenePool = new Dictionary<string, List<Scene>>();      //场景复用池
	private Dictionary<string,List<Transform>> ornamentPool = new Dictionary<string, List<Transform>>();      //装饰物复用池
	private Dictionary<string,List<Item>> itemPool = new Dictionary<string, List<Item>>();          //Item复用池
	/// <summary>
	/// Set true when pause finishes raising the camera. It is cleared by init, by resume, and by
	/// failed with upCamera; failed without upCamera sets it true.
	/// </summary>
	public static bool camUped = false;        //摄像机是否已经上升了

	//逻辑控制相关
	//在Awake中受LocalDB中的数据影响决定初始化的资源什么的,
	//之后在摄影机前景(FrontView)中的场景分配,景物分配,道具分配都需要受GameWorld的影响,
	//原本敌人以及怪物的设计是有的,这个游戏只要可以产生静态的玩家小车,在其下方产生静止在摄影机前景之内场景的画面即可,
	//根据这个移动方向,你可能也发现了,这里只要控制整体的MapView即可,因为前景背景都在移动当中
	//Bullet的管理在Bullet中,所以GameApp中就省略了Bullet复用池啥的

	private Transform camTrans;                //摄影机,单独缓存下
	private Vector3 camOriginAngle = Vector3.zero;      //摄影机原来的角度作为恢复用
	[HideInInspector]
	public Transform camBg;                    //与场景滑动速度一样的摄影机背景
	private bool rotateScene = false;          //有道具进入狂暴状态时开启场景翻滚的效果
	private float rotateAngle = 0;             //场景翻滚角度
	public UISprite gameMask;                  //复活时的遮罩

	//仅能有一个实例
	public static Game instance;
	private float camOriginY;                  //摄影机初始的Y坐标
	//结束场景的偏移
	public static bool camComplete = true;
	/// <summary>
	/// pause clears it, and the completion handler of the rise reads it to call resume.
	/// </summary>
	private bool resumeAfterRise;              // resume was asked for while the pause raised the camera
	public static float endSceneZ = 0;
	public static float endSceneHalf = 0f;
	public static float levelTotalDis = 0;
	public static float carSpeed = 0;
	public static float sceneHalfW = -1;
	private float ornamentY = 0;               //装饰物的初始Y坐标
	private static Action<AbstractGoTween> ge;


	void Awake()
	{
		Application.targetFrameRate = Global.FRAME_RATE;
		//初始化数据
		string[] sp = LevelItem.clickedItemName.Split('_');
		if(sp.Length == 2)
		{
			int bl = int.Parse(sp[0]);
			int sl = int.Parse(sp[1]);
			if(SelectLevel.curBigLevel != bl)
			{
				SelectLevel.curBigLevel = bl;
			}
			if(SelectLevel.curSubLevel != sl)
			{
				SelectLevel.curSubLevel = sl;
			}
		}

		// init must run before initScenes, because it caches camTrans and camBg and sets carSpeed,
		// and initScenes uses all three to compute heroZ.
		init();

		//取出场景document文件,加载跟随摄影机前进的场景以及静止在玩家小车下方的场景
		initScenes();

		//根据当前选择的小车创建PlayerCar
		createCar();

		enabled = true;
	}

	void FixedUpdate()
	{
		if(!PlayerCar.isReady) return;
		//确认是否有场景超出了摄影机可视区域,将其回收到对应的缓冲池,丛缓存池中取出匹配的场景,更新其对应的位置
		//确认摄影机前景区域是否有对应的装饰物失效,有则回收到对应的缓冲池内
		//确认摄影机前景区域是否有Item失效,有则回收到对应的缓冲池内
		float backZ = camBg.position.z;                  //摄影机背景当前位置
		float time = camTrans.position.z;                  //玩家小车当前位置
		int len = 0;                                         //每次循环中用到的数组长度
		List<Scene> sceneArr = null;
		Scene scene = null;
		// Worked example: camera z 100, half length 20, Bg z 150. Scenes with z below 80 and
		// ornaments with z below 60 are recycled. Pending scenes below 170, ornaments below 190
		// and props below 150 are spawned.
		float sTime = time - sceneHalfLen;
		float sBack = backZ + sceneHalfLen;

		float sTime2 = time - sceneHalfLen * 2f;
		float sBack2 = backZ + sceneHalfLen * 2f;

		//缓存池应该维护一个上限值,以免上限数量过高
		len = scenes.Count-1;
		// The loop walks backwards so that RemoveAt does not shift entries that have not been
		// checked yet.
		for(; len>=0; --len)
		{
			scene = scenes[len];
			if(scene.transform.position.z < sTime)
			{
				scenes.RemoveAt(len);
				CommonUtil.SetActiveRecursively(scene.gameObject, false);
				if(scenePool.ContainsKey(scene.name))
				{
					scenePool[scene.name].Add(scene);
				}
				else
				{
					sceneArr = new List<Scene>();
					sceneArr.Add(scene);
					scenePool.Add(scene.name, sceneArr);
				}
			}
		}

		Transform ornament = null;
		List<Transform> ornamentArr = null;
		len = ornaments.Count-1;
		for(; len>=0; --len)
		{
			ornament = ornaments[len];
			if(ornament.position.z < sTime2)
			{
				ornaments.RemoveAt(len);
				CommonUtil.SetActiveRecursively(ornament.gameObject, false);
				if(ornamentPool.ContainsKey(ornament.name))
				{
					ornamentPool[ornament.name].Add(ornament);
				}
				else
				{
					ornamentArr = new List<Transform>();
					ornamentArr.Add(ornament);
					ornamentPool.Add(ornament.name, ornamentArr);
				}
			}
		}

		Item item = null;
		List<Item> itemArr = null;
		len = items.Count-1;
		for(; len>=0; --len)
		{
			item = items[len];
			// Items are not recycled by a distance test here; Item.checkHit decides, given the
			// camera z.
			if(item.checkHit(time))
			{
				items.RemoveAt(len);
				CommonUtil.SetActiveRecursively(item.gameObject, false);
				if(itemPool.ContainsKey(item.name))
				{
					itemPool[item.name].Add(item);
				}
				else
				{
					itemArr = new List<Item>();
					itemArr.Add(item);
					itemPool.Add(item.name, itemArr);
				}
			}
		}

		//确认摄影机前景区域是否需要添加场景,从对应的缓存池复用派生或是直接实例化后添加到列表
		//确认摄影机前景区域是否需要添加装饰物,从对应的缓存池复用派生或是直接实例化后添加到列表
		//确认摄影机前景区域是否需要添加Item,从对应的缓存池复用派生或是直接实例化后添加到列表
		BaseInfo bInfo = null;
		Vector3 pos = Vector3.zero;
		len = sceneInfo.Count - 1;
		for( ; len>=0; --len)
		{
			bInfo = sceneInfo[len];
			if(bInfo.z < sBack)
			{
				// A record is removed once it is spawned, so each piece is placed only once per
				// level.
				sceneInfo.RemoveAt(len);
				//从缓存池中复用场景
				if(scenePool.ContainsKey(bInfo.name) && scenePool[bInfo.name].Count > 0)
				{
					sceneArr = scenePool[bInfo.name];
					// The last pooled instance is reused, so the pool behaves as a stack.
					scene = sceneArr[sceneArr.Count - 1];
					CommonUtil.SetActiveRecursively(scene.gameObject, true);
					scenes.Add(scene);
					sceneArr.RemoveAt(sceneArr.Count - 1);
				}
				else
				{
					// Every name in the scene JSON was registered in sceneRes by initScenes, so
					// this lookup has a prefab to clone when the pool is empty.
					scene = ((Transform)UnityEngine.Object.Instantiate(sceneRes[bInfo.name])).GetComponent<Scene>();
					scene.name = bInfo.name;
					scenes.Add(scene);
				}
				pos.x = bInfo.x;
				pos.y = bInfo.y;
				pos.z = bInfo.z;
				scene.transform.position = pos;
				// The rotation is reset because a pooled scene keeps whatever transform it had
				// when it was recycled.
				scene.transform.eulerAngles = Vector3.zero;
			}
		}

		Vector3 angle = Vector3.zero;
		OrnamentInfo oInfo = null;
		len = ornamentInfo.Count - 1;
		for( ; len>=0; --len)
		{
			oInfo = ornamentInfo[len];
			if(oInfo.z < sBack2)
			{
				ornamentInfo.RemoveAt(len);
				if(ornamentPool.ContainsKey(oInfo.name) && ornamentPool[oInfo.name].Count > 0)
				{
					ornamentArr = ornamentPool[oInfo.name];
					ornament = ornamentArr[ornamentArr.Count - 1];
					CommonUtil.SetActiveRecursively(ornament.gameObject, true);
					ornaments.Add(ornament);
					ornamentArr.RemoveAt(ornamentArr.Count - 1);
				}
				else
				{
					ornament = ((Transform)UnityEngine.Object.Instantiate(ornamentRes[oInfo.name]));
					ornament.name = oInfo.name;
					ornaments.Add(ornament);
				}
				pos.x = oInfo.x;
				pos.y = oInfo.y;
				pos.z = oInfo.z;
				ornament.position = pos;
				angle.x = oInfo.aX;
				angle.y = oInfo.aY;
				angle.z = oInfo.aZ;
				ornament.eulerAngles = angle;
			}
		}

		ItemInfo iInfo = null;
		len = propInfo.Count - 1;
		for( ; len>=0; --len)
		{
			iInfo = propInfo[len];
			if(iInfo.z < backZ)
			{
				propInfo.RemoveAt(len);
				if(itemPool.ContainsKey(iInfo.name) && itemPool[iInfo.name].Count > 0)
				{
					itemArr = itemPool[iInfo.name];
					item = itemArr[itemArr.Count - 1];
					items.Add(item);
					itemArr.RemoveAt(itemArr.Count - 1);
				}
				else
				{
					item = ((Transform)UnityEngine.Object.Instantiate(propRes[iInfo.name])).GetComponent<Item>();
					item.name = iInfo.name;
					items.Add(item);
				}
				pos.x = iInfo.x;
				pos.y = iInfo.y;
				pos.z = iInfo.z;
				// Items are placed through reset, which receives both the position and the id from
				// the JSON.
				item.reset(pos, iInfo.id);
			}
		}
		// updateState runs at the end of every active fixed step, so a roll advances 5 degrees per
		// step.
		updateState();
	}

	/// <summary>
	///  初始化一些数据信息
	///  - 可能是重新开启了新的游戏
	///  - 可能是关卡完成了需要继续
	///  - 可能是复活了
	/// </summary>
	public void init(bool isRevive = false)
	{
		// The first run caches the camera, its origin angle and its Y, and zeroes distance and
		// score. A revive skips this, so the values stay as they were before the camera was
		// raised.
		if(!isRevive)
		{
			Global.distance = 0;
			Global.score = 0;
			instance = this;
			camTrans = Camera.mainCamera.transform;
			camBg = camTrans.Find("Bg");
			camOriginAngle = camTrans.eulerAngles;
			camOriginY = camTrans.position.y;
			enabled = true;
		}

		camUped = false;
		camComplete = true;
		rotateScene = false;
		rotateAngle = 0;
		camTrans.eulerAngles = camOriginAngle;
		Vector3 pos = camTrans.position;
		pos.y = camOriginY;
		camTrans.position = pos;
		// The index assumes 15 sub levels per big level. For example, big 1 and sub 3 give index
		// 18 into the sugar count and car speed tables.
		int lidx = SelectLevel.curBigLevel * 15 + SelectLevel.curSubLevel;
		int len = 0;
		len = Global.LEVEL_SUGAR_COUNT[lidx];
		carSpeed = Global.LEVEL_CAR_SPEED[lidx];
		GameUI.instance.reset(len, isRevive);
		Bullet.lvStart();
	}

	private void initScenes()
	{
		scenes.Clear();
		ornaments.Clear();
		items.Clear();
		string lvl = LevelItem.clickedItemName;
		List<JsonData> sceneData = null;
		GameObject ss = GameObject.Find("GameObject");
		if(ss != null)
		{
			GameObject.Destroy(ss);
		}
		Transform ins = null;
		//这里得到的LitJson.JsonData类与LitJSon.JsonData类不能相互转化,因而妥协使用直接的json格式文件了,不过可以给这json文件改个拓展名
		sceneData = JsonMapper.ToObject<List<JsonData>>(((TextAsset)Resources.Load("Data/Scene/Scene"+lvl)).text);
		int len = sceneData.Count;
		int i = 0;
		JsonData sce = null;
		float sceX = 0f;
		float sceY = 0f;
		float sceZ = 0f;
		string sceName = null;
		string resPath = null;
		switch(SelectLevel.curBigLevel)
		{
			case 0: resPath = "Scenes/Sand/"; break;
			case 1: resPath = "Scenes/Ice/"; break;
			case 2: resPath = "Scenes/Cake/"; break;
		}

		Vector3 posCache = Vector3.zero;    //Scene,Prop等放置到某个位置的缓存
		//这个地方要注意下,摄影机开始摄影的位置是z方向玩家小车在前进方向的z值+速度值,将其视为一个固定的观察点
		//在这个基础上,摄影机的拍摄区域的大小一定要大于等于一倍的单个段场景的长度(多个单个段场景的长度也可以)
		float heroZ = camBg.position.z + carSpeed;
		float startZ = 0;
		for(; i<len; ++i)
		{
			sce = sceneData[i];
			sceName = (string)sce["name"];
			sceX = (float)(double)sce["x"];
			sceY = (float)(double)sce["y"];
			sceZ = (float)(double)sce["z"];
			// Each resource is loaded only once per name. The first ordinary scene also sets
			// sceneHalfLen and sceneHalfW.
			if(!sceneRes.ContainsKey(sceName))
			{
				//Start与End这2个场景都需要被添加,但是它们有什么特殊之处吗?
				if(sceName.Equals("Start"))
				{
					// startZ and endSceneZ are taken only from the first entry named Start or End.
					startZ = sceZ;
					sceneRes.Add(sceName, ((GameObject)Resources.Load(resPath+sceName)).transform);
				}
				else if(sceName.Equals("End"))
				{
					Transform es = ((GameObject)Resources.Load(resPath+sceName)).transform;
					Scene es_ins = es.GetComponent<Scene>();
					endSceneZ = sceZ;
					endSceneHalf = es_ins.HalfLength;
					sceneRes.Add(sceName, es);
				}
				else
				{
					sceneRes.Add(sceName, ((GameObject)Resources.Load(resPath+sceName)).transform);
					if(sceneHalfLen < 0)
					{
						Scene ss_ins = sceneRes[sceName].GetComponent<Scene>();
						sceneHalfLen = ss_ins.HalfLength;
						sceneHalfW = ss_ins.boundWidth * 0.5f;
					}
				}
			}

			//这里要区分下进入可视区域的场景,分别立刻Instantiate显示或者是添加到缓存信息中待后续使用
			if(sceZ < heroZ)
			{
				ins = (Transform)UnityEngine.Object.Instantiate(sceneRes[sceName]);
				posCache.x = sceX;
				posCache.y = sceY;
				posCache.z = sceZ;
				ins.position = posCache;
				ins.name = sceName;
				scenes.Add(ins.GetComponent<Scene>());
			}
			else
			{
				sceneInfo.Add(new BaseInfo(sceName, sceX, sceY, sceZ));
			}
		}
		// For example, Start at z 0 and End at z 600 give a level distance of 600.
		levelTotalDis = endSceneZ - startZ; //相减下,得到一个总的关卡行驶距离
		GameUI.levelTotalDis = levelTotalDis; //向GameUI送一份,用来计算行驶至的距离
		sceneData = JsonMapper.ToObject<List<JsonData>>(((TextAsset)Resources.Load("Data/Ornament/Ornament"+lvl)).text);
		i = 0; len = sceneData.Count;
		float aX = 0f;    //游戏物体一般初始角度的x偏移值
		float aY = 0f;    //游戏物体一般初始角度的y偏移值
		float aZ = 0f;    //游戏物体一般初始角度的z偏移值
		Vector3 aCache = Vector3.zero;
		for( ; i<len; ++i)
		{
			sce = sceneData[i];
			sceName = (string)sce["name"];
			sceX = (float)(double)sce["x"];
			sceY = (float)(double)sce["y"];
			sceZ = (float)(double)sce["z"];
			aX = (float)(double)sce["aX"];
			aY = (float)(double)sce["aY"];
			aZ = (float)(double)sce["aZ"];
			if(!ornamentRes.ContainsKey(sceName))
			{
				ornamentRes.Add(sceName, ((GameObject)Resources.Load(resPath+"Ornament/"+sceName)).transform);
			}
			if(sceZ < heroZ)
			{
				ins = (Transform)UnityEngine.Object.Instantiate(ornamentRes[sceName]);
				posCache.x = sceX;
				posCache.y = sceY;
				posCache.z = sceZ;
				ins.position = posCache;
				aCache.x = aX;
				aCache.y = aY;
				aCache.z = aZ;
				ins.eulerAngles = aCache;
				ins.name = sceName;
				ornaments.Add(ins);

				// Ends up holding the Y of the last ornament instantiated here, which getOrnamentY
				// returns.
				ornamentY = sceY;
			}
			else
			{
				ornamentInfo.Add(new OrnamentInfo(sceName, sceX, sceY, sceZ, aX, aY, aZ));
			}
		}

		//得到Items节点下的所有内容,列表遍历,得到道具类与位置,然后加载出来
		sceneData = JsonMapper.ToObject<List<JsonData>>(((TextAsset)Resources.Load("Data/Prop/Props"+lvl)).text);
		i = 0; len = sceneData.Count;
		Item item_ins = null;
		int itemID = 0;
		for( ; i<len; ++i)
		{
			sce = sceneData[i];
			sceName = (string)sce["name"];
			sceX = (float)(double)sce["x"];
			sceY = (float)(double)sce["y"];
			sceZ = (float)(double)sce["z"];
			itemID = (int)sce["id"];
			if(!propRes.ContainsKey(sceName))
			{
				propRes.Add(sceName, ((GameObject)Resources.Load("Props/"+sceName)).transform);
			}
			if(sceZ < heroZ)
			{
				ins = (Transform)UnityEngine.Object.Instantiate(propRes[sceName]);
				ins.name = sceName;
				posCache.x = sceX;
				posCache.y = sceY;
				posCache.z = sceZ;
				item_ins = ins.GetComponent<Item>();
				item_ins.reset(posCache, itemID);
				items.Add(item_ins);
			}
			else
			{
				propInfo.Add(new ItemInfo(sceName, sceX, sceY, sceZ, itemID));
			}
		}
	}

	private void createCar()
	{
		// Clamped to the 0 to 5 range, so 7 becomes 5 and -1 becomes 0.
		int idx = LocalDB.curCarIdx;
		if(idx < 0)
		{
			idx = 0;
		}
		else if(idx >= 6)
		{
			idx = 5;
		}
		GameObject pc = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Cars/Car"+idx)));
		PlayerCar pc_ins = pc.GetComponent<PlayerCar>();
	}

	/// <summary>
	/// 暂停当前的游戏
	/// </summary>
	public void pause(bool upCamera = true)
	{
		// Play is halted at once. The camera only tilts 30 degrees and rises 30 units over 0.5 s
		// when no camera tween is running, the car is ready and the camera is not already up.
		PlayerCar.paused = true;
		GameUI.paused = true;
		enabled = false;
		resumeAfterRise = false;

		if(camComplete && upCamera && PlayerCar.isReady && !camUped)
		{
			camComplete = false;
			// Existing camera tweens are killed so that an earlier tween cannot fight this one.
			Go.killAllTweensWithTarget(camTrans);
			Vector3 cag = camTrans.eulerAngles;
			cag.x += 30f;
			camTrans.eulerAnglesTo(0.5f, cag);
			Vector3 cag_p = camTrans.position;
			cag_p.y += 30f;
			// When the rise ends, a resume that was asked for meanwhile now sees camUped true and
			// runs the lowering branch.
			camTrans.positionTo(0.5f, cag_p).setOnCompleteHandler(a => {
				camUped = true;
				camComplete = true;
				if(resumeAfterRise) resume();
			});
		}
	}

	/// <summary>
	/// 继续上次停止运行的游戏,相对应的pause,2口气
	/// </summary>
	public void resume(bool downCamera = true)
	{
		// There are three cases: lower a raised camera and unpause when it lands, defer while a
		// rise is still running, or otherwise unpause immediately.
		if(camComplete && downCamera && camUped)
		{
			camComplete = false;
			Go.killAllTweensWithTarget(camTrans);
			Vector3 cag = camTrans.eulerAngles;
			cag.x -= 30f;
			camTrans.eulerAnglesTo(0.5f, cag);
			Vector3 cag_p = camTrans.position;
			cag_p.y -= 30f;
			// Play only restarts after the camera is back down, so the car stays paused during the
			// 0.5 s descent.
			camTrans.positionTo(0.5f, cag_p).setOnCompleteHandler(a => {
				PlayerCar.paused = false;
				GameUI.paused = false;
				camUped = false;
				camComplete = true;
				enabled = true;
			});
		}
		else if(!camComplete && !camUped)
		{
			// The camera is still rising: once it is up, it is lowered and then play resumes.
			resumeAfterRise = true;
		}
		else
		{
			// This branch clears camUped without moving the camera, so a raised camera stays where
			// it is.
			PlayerCar.paused = false;
			GameUI.paused = false;
			enabled = true;
			camUped = false;
		}
	}

	/// <summary>
	/// 控制触发失败时是否需要显示失败框,而摄影机可否上升
	/// </summary>
	public void failed(bool showFailed, bool upCamera = true)
	{
		//此处知道PlayerCar为空时调用着是会导致报错的
		if(showFailed)
		{
			// With upCamera, running tweens are stopped and camUped is cleared. Without it,
			// camUped is marked true. Either way the revive notice is sent and both Game and the
			// car are disabled.
			if(upCamera)
			{
				camUped = false;
				Go.killAllTweensWithTarget(camTrans);
			}
			else
			{
				camUped = true;
			}

			//游戏失败通知
			Facade.Instance.SendNotification(Notifications.SHOW_REVIVE);
			enabled = false;
			PlayerCar.instance.enabled = false;
		}
		else
		{
			enabled = false;
			// Without the failure dialog, the car is told to start its death through readyDie.
			PlayerCar.instance.readyDie();
		}
	}

	/// <summary>
	/// 回收Item
	/// </summary>
	/// <param name="item">Item实例引用.</param>
	public void recycleItem(Item item)
	{
		// An item is pooled only if it is still in the live list, so a second call for the same
		// item adds nothing.
		if(items.Remove(item))
		{
			CommonUtil.SetActiveRecursively(item.gameObject, false);
			if(itemPool.ContainsKey(item.name))
			{
				itemPool[item.name].Add(item);
			}
			else
			{
				List<Item> itemArr = new List<Item>();
				itemArr.Add(item);
				itemPool.Add(item.name, itemArr);
			}
		}
	}

	/// <summary>
	/// 翻滚游戏,该动作为触发了某个道具小熊棒棒糖时,游戏背景快乐翻滚的效果
	/// </summary>
	public void rotateScenes()
	{
		// Calls made while a roll is running are ignored, so the roll is never restarted halfway.
		if(rotateScene) return;
		rotateScene = true;
		rotateAngle = 0f;
	}

	//翻滚游戏更新处理
	private void updateState()
	{
		if(rotateScene)
		{
			Vector3 ag = camTrans.eulerAngles;
			// Angles 0, 5 and so on up to 355 are applied over 72 steps. At 360 the roll ends and
			// z is set back to 0.
			if(rotateAngle < 360f)
			{
				ag.z = rotateAngle;
			}
			else
			{
				rotateScene = false;
				ag.z = 0f;
			}
			camTrans.eulerAngles = ag;
			rotateAngle += 5f;
		}
	}

	/// <summary>
	/// 复活
	/// </summary>
	public void revive()
	{
		// The camera returns to X 0 and its original Y, and keeps its current Z.
		Vector3 pos = camTrans.position;
		pos.y = camOriginY;
		pos.x = 0;

		// With no mask, the camera tweens back over 0.5 s. With a mask, it fades in over 1 s, the
		// camera moves over 1 s while the mask fades to 0.1 over 0.9 s, and then the mask is
		// hidden.
		if(gameMask == null)
		{
			PlayerCar.instance.readyRevive();
			camTrans.positionTo(0.5f, pos);
			camTrans.eulerAnglesTo(0.5f, camOriginAngle).setOnCompleteHandler(a => {
				// init(true) keeps distance and score and only resets the camera, speed and UI for
				// the revived run.
				init(true);
				PlayerCar.instance.init(true);
				enabled = true;
			});
		}
		else
		{
			gameMask.gameObject.SetActiveSelf(true);
			gameMask.alpha = 0f;
			Go.to(gameMask, 1f, new GoTweenConfig().floatProp("alpha", 1f)).setOnCompleteHandler(a => {
				gameMask.alpha = 1f;
				camTrans.positionTo(1f, pos);
				camTrans.eulerAnglesTo(1f, camOriginAngle);
				PlayerCar.instance.readyRevive();
				Go.to(gameMask, 0.9f, new GoTweenConfig().floatProp("alpha", 0.1f)).setOnCompleteHandler(d => {
					gameMask.gameObject.SetActiveSelf(false);
					init(true);
					PlayerCar.instance.init(true);
					enabled = true;
				});
			});
		}
	}

	/// <summary>
	/// 获取装饰物都指定的初始Y坐标
	/// </summary>
	public float getOrnamentY()
	{
		return ornamentY;
	}
}
