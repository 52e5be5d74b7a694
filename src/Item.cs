/*
 * Runs one pooled track item. reset places it at a position with an id and restores its per-type
 * state. OnCollisionEnter reacts to physics hits from bullets, the car and other items. checkHit
 * is called with the camera's z to move, animate and test the item against the player, and returns
 * true once the item has dropped out of view, passed behind that z, or been used as a pickup.
 * Static fields hold the player, camera, car height, half scene width and spawned bomb effects;
 * all items share them, and each is filled the first time it is needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NorvaDex.Patterns;
using NorvaDex.Utils;

public class Item : MonoBehaviour {
	/// <summary>
	/// Values count up from SUGAR=0 in declaration order, so inserting or reordering members
	/// changes the int value of every later member.
	/// </summary>
	public enum ITEM_TYPE{
		SUGAR=0,
		OBSTACLE,
		BOX,
		TNT_BOX,
		OREO,
		BIG_COOKIE,
		BIG_MOUTH,
		RUN_MAN,
		JUMP_MAN,
		FLY_MAN,
		SUGAR_BALL,
		CHANGE_AREO,
		CHANGE_SMALL,
		CHANGE_BOTTLE,
		SMALL_OBSTACLE,
		FORK,
		BOTTLE,
		FENCE,
		TOMATO,
		BALLOON,
		BANANA,
		SCENE_TURN_TRIGGER,
		HELP_TRIGGER,
		MAGNET,
		WEAPON,
	};
	private Transform trans;
	[HideInInspector]
	public Bounds bounds;
	/// <summary>
	/// Set once an eaten SUGAR has reached the car and started shrinking; after that, checkHit only
	/// pins it behind the car.
	/// </summary>
	private bool scaled=false;
	public ITEM_TYPE type=ITEM_TYPE.SUGAR;
	public int score=10;

	private GameObject propEffect;

	Rigidbody rigid;
	/// <summary>
	/// Marks the item as used up. It lets each pickup fire only once and starts the crash timers,
	/// and another blocking item sets it on a box it knocks into.
	/// </summary>
	bool hited=false;
	/// <summary>
	/// Seconds since the hit or pull began, advanced by Time.fixedDeltaTime on each checkHit call;
	/// most hit types are finished once it passes 0.5.
	/// </summary>
	float crashTime;

	/// <summary>
	/// Local position and angle of each child, indexed by child order. They are captured on the
	/// first reset of a BOX, TNT_BOX or FLY_MAN and restored on every later reset.
	/// </summary>
	Vector3[] partsOriginPos;
	Vector3[] partsOriginAngle;
	/// <summary>
	/// Per-child step applied on each call while shattered. Null means the directions have not been
	/// rolled yet; initPartsDir checks this, so they are drawn only once per reset.
	/// </summary>
	Vector3[] partsDir=null;
	Vector3[] partsAngle;
	
	/// <summary>
	/// Only blocking items react to the car or to boxes in OnCollisionEnter.
	/// </summary>
	public bool isBlock=false;
	/// <summary>
	/// Sideways step per call for RUN_MAN and FLY_MAN; its sign flips at the scene edge.
	/// </summary>
	float moveX=0.2f;
	Vector3 randDir=Vector3.zero;
	Vector3 randAngle=Vector3.zero;
	/// <summary>
	/// Distance moved backwards along z per call, drawn at reset for the moving types.
	/// </summary>
	float moveZRatio;
	/// <summary>
	/// World bounds of the FENCE's Left, Mid and Right children, captured at reset.
	/// </summary>
	Bounds leftBounds;
	Bounds midBounds;
	Bounds rightBounds;
	/// <summary>
	/// Set once a FORK has fallen below height 0.8, so it stops dropping and shakes the camera only
	/// once.
	/// </summary>
	bool dropZero=false;

	bool hurtState=false;
	/// <summary>
	/// Renderers tinted red when damaged; if this array is empty, bullets do not hurt the item.
	/// </summary>
	public Transform[] hurtParts;
	float hurtTime;
	public int initBlood=100;
	int blood;
	public int id;
	/// <summary>
	/// Vector3.back marks "not captured yet": the first reset stores the prefab's angle here, and
	/// every later reset restores it. oreoBodyAngle works the same way.
	/// </summary>
	Vector3 originAngle=Vector3.back;
	Vector3 oreoBodyAngle=Vector3.back;
	/// <summary>
	/// Passed to player.flashCar when this item hurts the car.
	/// </summary>
	public int lossLife=-1;
	Transform oreoBody;

	/// <summary>
	/// Item has no Update, so it is disabled here and again in reset; Unity still sends collision
	/// messages to disabled scripts.
	/// </summary>
	void Awake(){
		enabled=false;
		trans=transform;
	}

	/// <summary>
	/// A bullet hit stops the rigidbody, applies Bullet.damage and skips all type logic. A WEAPON
	/// touched by the Car hands its id to the car. A blocking item either knocks apart a fresh BOX
	/// or TNT_BOX it runs into, or, when the Car hits it, applies its type's penalty and posts the
	/// score.
	/// </summary>
	void OnCollisionEnter(Collision info){
		string hitName=info.transform.name;
		if(hitName.Equals("Bullet")){
			if(hurtParts.Length>0){
				if(rigid!=null){
					rigid.velocity=Vector3.zero;
					rigid.angularVelocity=Vector3.zero;
				}
				hurt(Bullet.damage);
			}
			return;
		}
		switch(type){
			case ITEM_TYPE.WEAPON:
				if(hitName.Equals("Car")){
					hited=true;
					Game.instance.recycleItem(this);
					PlayerCar.instance.changeWeapon(id);
				}
				break;
			default:
				if(isBlock){
					Item item=info.transform.GetComponent<Item>();
					if(item!=null){
						if(!item.hited){
							switch(item.type){
								case ITEM_TYPE.BOX:
								case ITEM_TYPE.TNT_BOX:
									item.hited=true;
									item.crashTime=0f;
									// hitCar is false, so the box pieces fly toward the camera
									// rather than away from it.
									if(item.partsDir==null)
										item.initPartsDir(false);
									break;
								default:
									break;
							}
						}
					}else if(hitName.Equals("Car")){
						hited=true;
						crashTime=0;
						// Example: score 10 on a BOX hit by car index 2 becomes 10*1.5=15 below
						// and is shown as +15.
						int tempScore=score;
						// While flashing, the car drives through the item: its collider turns off,
						// and only boxes keep a positive score.
						if(PlayerCar.flashState){
							collider.enabled=false;
							if(type!=ITEM_TYPE.BOX && type!=ITEM_TYPE.TNT_BOX)
								tempScore=0;
							if(tempScore<0)
								tempScore=0;
						}else{
							// Ends any running camera tween before the cases below may start a new
							// shake.
							Go.killAllTweensWithTarget(camTrans);
							switch(type){
								case ITEM_TYPE.BOX:
									SoundManager.PlaySound((int)Global.GAME_SOUND.OtherProp);
									if(partsDir==null){
										initPartsDir(true);
									}
									break;
								case ITEM_TYPE.TNT_BOX:
									if(!PlayerCar.oreoState){
										Go.to(camTrans,0.2f,new GoTweenConfig().shake(shakePos,GoShakeType.Position,1,true));
										SoundManager.PlaySound((int)Global.GAME_SOUND.Hurt);
										player.flashCar(lossLife,false);
									}
									if(partsDir==null){
										initPartsDir(true);
									}
									break;
								// Without oreoState, a runner or jumper costs 200 points and does
								// not flash the car.
								case ITEM_TYPE.RUN_MAN:
									// Unfreezing hands the runner to physics after the hit; reset
									// freezes it again.
									rigid.constraints=RigidbodyConstraints.None;
									if(!PlayerCar.oreoState){
										tempScore=-200;
									}
									break;
								case ITEM_TYPE.JUMP_MAN:
									if(!PlayerCar.oreoState){
										tempScore=-200;
									}
									break;
								case ITEM_TYPE.FLY_MAN:
									rigid.constraints=RigidbodyConstraints.None;
									if(!PlayerCar.oreoState){
										Go.to(camTrans,0.2f,new GoTweenConfig().shake(shakePos,GoShakeType.Position,1,true));
										SoundManager.PlaySound((int)Global.GAME_SOUND.Hurt);
										player.flashCar(lossLife,false);
										tempScore=0;
									}
									if(partsDir==null){
										initPartsDir(true);
									}
									break;
								case ITEM_TYPE.SUGAR_BALL:
									if(!PlayerCar.oreoState){
										Go.to(camTrans,0.2f,new GoTweenConfig().shake(shakePos,GoShakeType.Position,1,true));
										SoundManager.PlaySound((int)Global.GAME_SOUND.Hurt);
										player.flashCar(lossLife,false);
										tempScore=0;
									}else{
										rigid.constraints=RigidbodyConstraints.None;
									}
									break;
								// Any other blocking type shakes and hurts the car and caps the
								// score at zero; in oreoState it is only unfrozen.
								default:
									if(!PlayerCar.oreoState){
											Go.to(camTrans,0.2f,new GoTweenConfig().shake(shakePos,GoShakeType.Position,1,true));
											SoundManager.PlaySound((int)Global.GAME_SOUND.Hurt);
											player.flashCar(lossLife,false);
											if(tempScore>0)
												tempScore=0;
									}else{
										rigid.constraints=RigidbodyConstraints.None;
									}
									break;
							}
						}
						// A positive score is raised by half when car index 2 or second skill 2 is
						// active; a negative one is shown without a plus sign. Global.updateScore
						// runs even for zero.
						if(tempScore>0){
							if(LocalDB.curCarIdx==2 || PlayerCar.secondSkillId==2)
								tempScore=(int)(tempScore*1.5f);
							GameUI.instance.showScore("+"+tempScore,trans.position);
						}else if(tempScore<0){
							GameUI.instance.showScore(tempScore+"",trans.position,false);
						}
							Global.updateScore(tempScore);
					}
				}
				break;
		}
	}
	
	public bool checkHit(float camZ){
		if(trans.position.y<-bounds.size.y){//当落出屏幕外时，直接回收 
			return true;
		}
		// Fades the red hurt tint back to white after its delay.
		if(hurtState)
			updateState();
		player=PlayerCar.instance;
		// Past the camera plane, most types are done at once, but BOX, TNT_BOX and FLY_MAN wait a
		// further moveSpeed. Example: camZ 100 and moveSpeed 30 finish them only below z 70.
		if(trans.position.z<camZ){
			switch(type){
				case ITEM_TYPE.SUGAR:
					return true;
				case ITEM_TYPE.BOX:
				case ITEM_TYPE.TNT_BOX:
				case ITEM_TYPE.FLY_MAN:
					if(trans.position.z<camZ-PlayerCar.moveSpeed){
						player.resetRigid();
						return true;
					}
					break;
				default:
					return true;
			}
		}else{
			Vector3 tempPos=Vector3.zero;
			Vector3 playerPos=Vector3.zero;
			switch(type){
				case ITEM_TYPE.SUGAR:
					if(hited){//如果被吃了
						playerPos = player.trans.position;
						Vector3 temp_;
							temp_=trans.position;
							if(scaled){
								temp_.z=playerPos.z-7;
								temp_.x=playerPos.x;
								trans.position=temp_;
							}else{
								// The target sits carHeight above the car; if the car is above y
								// 90, the plain height carHeight is used instead.
								playerPos.y+=carHeight;
								if(playerPos.y>90)
									playerPos.y=carHeight;
								// Each call closes 20% of the remaining gap, and after 0.3 s the
								// sugar snaps onto the target.
								trans.position=Vector3.Lerp(temp_,playerPos,0.2f);
								if(crashTime>=0.3f)
									trans.position=playerPos;
								// Once within 0.2 of the target height the sugar counts once,
								// because scaled sends later calls to the pinning branch. It then
								// shrinks over 0.2 s and is recycled from the tween callback, so
								// checkHit keeps returning false meanwhile.
								if(playerPos.y-trans.position.y<0.2f){
									scaled=true;
									GameUI.instance.addSugar(1);
									trans.scaleTo(0.2f,Vector3.zero,false).setOnCompleteHandler((AbstractGoTween tween)=>{
										Game.instance.recycleItem(this);
									});
								}
								crashTime+=Time.fixedDeltaTime;
							}
					}else{
						playerPos = player.trans.position;
						// Magnet or flash pulls sugar within 40 units of z, closing 9% of the gap
						// per call. A bottle car lifts the target by 3 and moves it 5 ahead.
						if(PlayerCar.magnetState||PlayerCar.flashState){
							if(Mathf.Abs(trans.position.z-playerPos.z)<40){
								if(playerPos.y>90){
										playerPos.y=carHeight;
								}else{
									if(PlayerCar.bottleState){
										playerPos.y+=3;
										playerPos.z+=5;
									}
								}
								trans.position=Vector3.Lerp(trans.position,playerPos,0.09f);
								if(crashTime>0.3f)
									trans.position=playerPos;
								bounds=collider.bounds;
								crashTime+=Time.fixedDeltaTime;
							}
						}
						// Idle spin of one degree per call, also used by HELP_TRIGGER, MAGNET,
						// TOMATO and WEAPON.
						tempPos=trans.eulerAngles;
						tempPos.y+=1;
						trans.eulerAngles=tempPos;
						// In bottle and oreo states, the test uses the collider on player.trans
						// instead of player.collider.
						if(PlayerCar.bottleState||PlayerCar.oreoState){
							if(bounds.Intersects(player.trans.collider.bounds)){
								hited=true;
								SoundManager.PlaySound((int)Global.GAME_SOUND.Coin);
									CommonUtil.SetActiveSelf(propEffect,false);
							}
						}else{
							if(bounds.Intersects(player.collider.bounds)){
								hited=true;
								SoundManager.PlaySound((int)Global.GAME_SOUND.Coin);
									CommonUtil.SetActiveSelf(propEffect,false);
							}
						}
					}
					break;
				case ITEM_TYPE.BOX:
					if(hited){
						if(crashTime>0.5f){
							player.resetRigid();
							return true;
						}
						crashTime+=Time.fixedDeltaTime;
						// Each child moves by its own partsDir and partsAngle entry on every call.
						// This relies on the child count staying the same as when the arrays were
						// sized.
						if(partsDir!=null){
							// The collider goes off 0.1 s after the hit.
							if(crashTime>0.1f){
								collider.enabled=false;
							}
							Transform part=null;
							for(int i=trans.childCount-1;i>=0;i--){
								part=trans.GetChild(i);
								part.localPosition+=partsDir[i];
								part.localEulerAngles+=partsAngle[i];
							}
						}else{
							initPartsDir(true);
						}
					}
					break;
				case ITEM_TYPE.TNT_BOX:
					if(hited){
						if(crashTime>0.5f){
							player.resetRigid();
							return true;
						}
						crashTime+=Time.fixedDeltaTime;
						if(partsDir!=null){
							Transform part=null;
							for(int i=trans.childCount-1;i>=0;i--){
								part=trans.GetChild(i);
								part.localPosition+=partsDir[i];
								part.localEulerAngles+=partsAngle[i];
							}
						}else{
							initPartsDir(true);
						}
					}
					break;
				case ITEM_TYPE.OREO:
					// The body rolls while the whole item slides along world back.
					oreoBody.RotateAroundLocal(Vector3.left,0.2f);
					trans.Translate(Vector3.back*moveZRatio,Space.World);
					tempPos=oreoBody.eulerAngles;
					break;
				case ITEM_TYPE.BIG_MOUTH:
					// Translate without a space argument moves along the item's own back axis,
					// unlike OREO and SUGAR_BALL, which use world axes.
					trans.Translate(Vector3.back*moveZRatio);
					break;
				case ITEM_TYPE.RUN_MAN:
					if(hited){
						if(crashTime>0.5f){
							player.resetRigid();
							return true;
						}
						crashTime+=Time.fixedDeltaTime;
					}else{
						tempPos=trans.position;
						tempPos+=Vector3.back*moveZRatio;
						// The flip is tested before stepping. Example: with sceneHalfW 9, a runner
						// at x 9.1 reverses and moves back toward 9.
						if(tempPos.x>sceneHalfW || tempPos.x<-sceneHalfW)
							moveX=-moveX;
						tempPos.x+=moveX;
						trans.position=tempPos;
					}
					break;
				case ITEM_TYPE.FLY_MAN:
					if(hited){
						if(crashTime>0.5f){
							player.resetRigid();
							return true;
						}
						crashTime+=Time.fixedDeltaTime;
						if(partsDir!=null){
							Transform part=null;
							for(int i=trans.childCount-1;i>=0;i--){
								part=trans.GetChild(i);
								part.localPosition+=partsDir[i];
								part.localEulerAngles+=partsAngle[i];
							}
						}else{
							initPartsDir(true);
						}
					}else{
						tempPos=trans.position;
						tempPos+=Vector3.back*moveZRatio;
						if(tempPos.x>sceneHalfW || tempPos.x<-sceneHalfW)
							moveX=-moveX;
						tempPos.x+=moveX;//随机一点往X方向左右飞舞 
						trans.position=tempPos;
					}
					break;
				case ITEM_TYPE.JUMP_MAN:
					if(hited){
						if(crashTime>0.5f){
							player.resetRigid();
							return true;
						}
						// After a hit the jumper flies by randDir each call and tumbles by four
						// times that amount.
						trans.position+=randDir;
						trans.eulerAngles+=randAngle;
						crashTime+=Time.fixedDeltaTime;
					}
					break;
				case ITEM_TYPE.SUGAR_BALL:
					if(hited){
						if(crashTime>0.5f){
							player.resetRigid();
							return true;
						}
						crashTime+=Time.fixedDeltaTime;
					}else{
						trans.Translate(Vector3.back*moveZRatio,Space.World);
						trans.RotateAroundLocal(Vector3.left,0.2f);
					}
					break;
				case ITEM_TYPE.CHANGE_SMALL:
					// Ignored while the car is already small.
					if(!hited && !PlayerCar.smallState && bounds.Intersects(player.collider.bounds)){
						SoundManager.PlaySound((int)Global.GAME_SOUND.OtherProp);
						hited=true;
						player.changeSmall();
						return true;
					}
					break;
				case ITEM_TYPE.FENCE:
					// Tested against the fence's overall bounds and the three part bounds. A hit
					// hurts the car but does not return true, so the fence stays until it passes
					// the camera.
					if(!hited && !PlayerCar.dying && !PlayerCar.flashState && (bounds.Intersects(player.collider.bounds)||(leftBounds.Intersects(player.collider.bounds) || midBounds.Intersects(player.collider.bounds) || rightBounds.Intersects(player.collider.bounds)))){
						hited=true;
						Go.killAllTweensWithTarget(camTrans);
						Go.to(camTrans,0.2f,new GoTweenConfig().shake(shakePos,GoShakeType.Position,1,true));
						SoundManager.PlaySound((int)Global.GAME_SOUND.Hurt);
						player.flashCar(lossLife,false);
					}
					break;
				case ITEM_TYPE.CHANGE_BOTTLE:
					if(!hited && bounds.Intersects(player.collider.bounds)){
						SoundManager.PlaySound((int)Global.GAME_SOUND.OtherProp);
						hited=true;
						player.changeBottle();
						return true;
					}
					break;
				case ITEM_TYPE.CHANGE_AREO:
					if(!hited && bounds.Intersects(player.collider.bounds)){
						SoundManager.PlaySound((int)Global.GAME_SOUND.OtherProp);
						hited=true;
						player.changeOreo();
						return true;
					}
					break;
				case ITEM_TYPE.FORK:
					if(!hited){
						// The fork drops 0.4 per call while sliding back. Example: starting at y
						// 10, it goes below 0.8 on the 24th call and shakes the camera with a z
						// amplitude that grows with speed.
						if(!dropZero){
							trans.Translate(Vector3.back*moveZRatio);
							tempPos=trans.position;
							tempPos.y+=-0.4f;
							trans.position=tempPos;
							if(trans.position.y<0.8f){
								dropZero=true;
								Go.killAllTweensWithTarget(camTrans);
								Go.to(camTrans,0.1f,new GoTweenConfig().shake(new Vector3(0.1f,0.1f,0.2f*PlayerCar.moveSpeed),GoShakeType.Position,1,true));
							}
						}
					}
					break;
				case ITEM_TYPE.BANANA:
					if(!hited && bounds.Intersects(player.collider.bounds)){
						SoundManager.PlaySound((int)Global.GAME_SOUND.Dizzy);
						hited=true;
						player.eatBanana();
						return true;
					}
					break;
				case ITEM_TYPE.HELP_TRIGGER:
					if(!hited){
						if(bounds.Intersects(player.collider.bounds)){
							SoundManager.PlaySound((int)Global.GAME_SOUND.OtherProp);
							hited=true;
							// The same help is not shown twice in a row. Ids 100 and 101 get
							// forced help, and any other id is sent as SHOW_HELP.
							if(HelpDlg.curHelpId!=id){
								if(id==100){//跳台火箭
									HelpDlg.curHelpId=100;
									GameUI.instance.showForceHelp(true);
								}else if(id==101){//撞头护盾
									HelpDlg.curHelpId=101;
									GameUI.instance.showForceHelp(false);
								}else
									Facade.Instance.SendNotification(Notifications.SHOW_HELP,id);
							}
							// The trigger is used up even when the same help was already showing.
							return true;
						}else{
							tempPos=trans.eulerAngles;
							tempPos.y+=1;
							trans.eulerAngles=tempPos;
						}
					}
					break;
				case ITEM_TYPE.MAGNET:
					if(!hited){
						if(bounds.Intersects(player.collider.bounds)){
							SoundManager.PlaySound((int)Global.GAME_SOUND.OtherProp);
							hited=true;
							player.eatMagnet();
							return true;
						}else{
							tempPos=trans.eulerAngles;
							tempPos.y+=1;
							trans.eulerAngles=tempPos;
						}
					}
					break;
				case ITEM_TYPE.TOMATO:
					if(!hited){
						if(bounds.Intersects(player.collider.bounds)){
							SoundManager.PlaySound((int)Global.GAME_SOUND.OtherProp);
							hited=true;
							// The tomato splash prefab is loaded on first use and kept in GameUI
							// for every item.
							if(GameUI.TomatoBomb==null)
								GameUI.TomatoBomb=Resources.Load("Effect/TomatoBomb");
							Transform bomb;
							// Prunes the shared effect list: entries already destroyed are
							// dropped, and effects with no children left are destroyed.
							for(int i=bombList.Count-1;i>=0;i--){
								bomb=bombList[i];
								if(bomb!=null){
									if(bomb.childCount<=0){
										bombList.RemoveAt(i);
										Destroy(bomb.gameObject);
									}
								}else{
									bombList.RemoveAt(i);
								}
							}
							// The splash spawns 3 units above the tomato, and the list holds it
							// for later pruning.
							bomb=((GameObject)Instantiate(GameUI.TomatoBomb)).transform;
							playerPos=trans.position;
							playerPos.y+=3;
							bomb.position=playerPos;
							bombList.Add(bomb);
							GameUI.instance.showTomato();
							if(score>0)
								GameUI.instance.showScore("+"+score,trans.position);
							return true;
						}else{
							tempPos=trans.eulerAngles;
							tempPos.y+=1;
							trans.eulerAngles=tempPos;
						}
					}
					break;
				case ITEM_TYPE.BALLOON:
					if(!hited && bounds.Intersects(player.collider.bounds)){
						SoundManager.PlaySound((int)Global.GAME_SOUND.Balloon);
						hited=true;
						GameUI.instance.showBalloon(trans.position);
						if(score>0)
							GameUI.instance.showScore("+"+score,trans.position);
						return true;
					}
					break;
				case ITEM_TYPE.SCENE_TURN_TRIGGER:
					if(!hited && bounds.Intersects(player.collider.bounds)){
						SoundManager.PlaySound((int)Global.GAME_SOUND.OtherProp);
						hited=true;
						//1.切换当前场景和下一个场景,使得下个场景做为当前场景.
						Game.instance.rotateScenes();
						// Unlike BALLOON and TOMATO, this shows the score even when it is zero or
						// negative.
						GameUI.instance.showScore("+"+score,trans.position);
						return true;
					}
					break;
				case ITEM_TYPE.WEAPON:
					tempPos=trans.eulerAngles;
					tempPos.y+=1;
					trans.eulerAngles=tempPos;
					break;
				default:
					break;
			}
		}
		return false;
	}

	/// <summary>
	/// Prepares a pooled item for reuse at pos with the given id. It clears hit state, physics
	/// motion and hurt tint, fills the shared statics on first use, and restores or rolls the
	/// per-type state that checkHit reads.
	/// </summary>
	public void reset(Vector3 pos,int id){
		enabled=false;
		hited=false;
		scaled=false;
		partsDir=null;
		trans=transform;
		rigid=trans.rigidbody;
		// Reactivates children that were switched off at pickup, such as the sugar's PropEffect.
		CommonUtil.SetActiveRecursively(gameObject,true);
		if(camTrans==null)
			camTrans=Camera.mainCamera.transform;
		if(rigid!=null){
			rigid.velocity=Vector3.zero;
			rigid.angularVelocity=Vector3.zero;
		}
		// Re-enables the collider that flash hits, shattered boxes and hurt kills turn off.
		collider.enabled=true;
		if(originAngle==Vector3.back)
			originAngle=trans.eulerAngles;
		trans.eulerAngles=originAngle;
		trans.position=pos;
		bounds=collider.bounds;
		this.id=id;
		crashTime=0f;
		// Computed once for all items. Example: a player box 1.8 high gives carHeight 4.0. It
		// stays -1 until a player exists.
		if(carHeight<0){
			player=PlayerCar.instance;
			if(player!=null){
				carHeight=((BoxCollider)player.collider).size.y+2.2f;
			}
		}
		if(sceneHalfW<0){
			// Runners turn one unit inside the scene's half width.
			sceneHalfW=Game.sceneHalfW-1;
		}
		hurtState=false;hurtTime=0;blood=initBlood;
		if(hurtParts.Length>0){
			Material mat=null;
			for(int i=hurtParts.Length-1;i>=0;i--){
				mat=hurtParts[i].renderer.material;
				mat.SetColor("_TintColor",Color.white);
			}
		}
		switch(type){
			case ITEM_TYPE.SUGAR:
				if(propEffect==null){
					propEffect=trans.Find("PropEffect").gameObject;
				}
				// Undoes the shrink tween that left a picked-up sugar at zero scale, then takes
				// the bounds again at full size.
				trans.localScale=Vector3.one;
				bounds=collider.bounds;
				break;
			case ITEM_TYPE.FLY_MAN:
				rigid.constraints=RigidbodyConstraints.FreezeAll;
				// Roughly a 70% chance of starting to the left, since values above 0.3 flip moveX.
				moveZRatio=UnityEngine.Random.Range(0.3f,0.8f);
				moveX=UnityEngine.Random.Range(0.08f,0.2f);
				if(UnityEngine.Random.Range(0f,1f)>0.3f)
					moveX=-moveX;
				// Falls through to restore the fly man's parts like a box.
				goto case ITEM_TYPE.BOX;
			case ITEM_TYPE.BOX:
			case ITEM_TYPE.TNT_BOX:
				Transform part=null;
				// The first reset records the prefab layout; later resets put the shattered parts
				// back.
				if(partsOriginPos==null){
					partsOriginPos=new Vector3[trans.childCount];
					partsOriginAngle=new Vector3[trans.childCount];
					for(int i=trans.childCount-1;i>=0;i--){
						part=trans.GetChild(i);
						partsOriginPos[i]=part.localPosition;
						partsOriginAngle[i]=part.localEulerAngles;
					}
				}else{
					for(int i=trans.childCount-1;i>=0;i--){
						part=trans.GetChild(i);
						part.localEulerAngles=partsOriginAngle[i];
						part.localPosition=partsOriginPos[i];
					}
				}
				break;
			case ITEM_TYPE.RUN_MAN:
				rigid.constraints=RigidbodyConstraints.FreezeAll;
				moveX=UnityEngine.Random.Range(0.08f,0.25f);
				moveZRatio=UnityEngine.Random.Range(0.3f,0.8f);
				if(UnityEngine.Random.Range(0f,1f)>0.3f)
					moveX=-moveX;
				break;
			case ITEM_TYPE.FENCE:
				// These fence part bounds are snapshots; they are not refreshed while the fence
				// moves.
				leftBounds=trans.Find("Left").collider.bounds;
				midBounds=trans.Find("Mid").collider.bounds;
				rightBounds=trans.Find("Right").collider.bounds;
				break;
			case ITEM_TYPE.FORK:
				dropZero=false;
				moveZRatio=UnityEngine.Random.Range(1f,2f);
				rigid.constraints=RigidbodyConstraints.FreezeAll;
				break;
			case ITEM_TYPE.SUGAR_BALL:
				moveZRatio=UnityEngine.Random.Range(0.5f,1f);
				break;
			case ITEM_TYPE.JUMP_MAN:
				// Mostly forward along z, a little up, and random to either side; the spin is four
				// times the step.
				randDir.x=UnityEngine.Random.Range(-0.5f,0.5f);
				randDir.y=UnityEngine.Random.Range(0.1f,0.3f);
				randDir.z=UnityEngine.Random.Range(0.8f,1.5f);
				randAngle=randDir*4;
				break;
			case ITEM_TYPE.OREO:
				// The body's local angle is captured on the first reset and restored afterwards,
				// undoing the roll from the last run.
				oreoBody=trans.Find("Body");
				if(oreoBodyAngle==Vector3.back)
					oreoBodyAngle=oreoBody.localEulerAngles;
				oreoBody.localEulerAngles=oreoBodyAngle;
				moveZRatio=UnityEngine.Random.Range(0.3f,0.8f);
				rigid.constraints=RigidbodyConstraints.FreezeAll;
				break;
			case ITEM_TYPE.BIG_MOUTH:
				moveZRatio=UnityEngine.Random.Range(0.3f,0.8f);
				rigid.constraints=RigidbodyConstraints.FreezeAll;
				break;
			case ITEM_TYPE.BIG_COOKIE:
				rigid.constraints=RigidbodyConstraints.FreezeAll;
				break;
			default:
				break;
				
		}
	}
		
	/// <summary>
	/// Rolls a step and spin for each child once per reset. x is random within ±0.3, z scales with
	/// PlayerCar.moveSpeed, and each spin is ten times the step.
	/// </summary>
	void initPartsDir(bool hitCar=true){
		if(partsDir==null){
			partsDir=new Vector3[trans.childCount];
			partsAngle=new Vector3[partsDir.Length];
			Vector3 temp=Vector3.zero;
			float moveMin;float moveMax;
			if(hitCar){
				// Example: moveSpeed 40 gives z steps from 0.04 to 0.2 for a car hit, or from -0.2
				// to -0.04 otherwise.
				moveMin=PlayerCar.moveSpeed*0.001f;moveMax=PlayerCar.moveSpeed*0.005f;
			}else{
				moveMin=-PlayerCar.moveSpeed*0.005f;moveMax=-PlayerCar.moveSpeed*0.001f;
			}
			for(int i=partsDir.Length-1;i>=0;i--){
				temp.x=UnityEngine.Random.Range(-0.3f,0.3f);
				temp.z=UnityEngine.Random.Range(moveMin,moveMax);
				partsDir[i]=temp;
				partsAngle[i]=temp*10;
			}
		}
	}

	/// <summary>
	/// Subtracts damage from blood, truncating toward zero. Example: 100 - 30.5 leaves 69.
	/// </summary>
	public void hurt(float damage){
		blood=(int)(blood-damage);
		// A kill spawns the shared TNT explosion (a balloon only plays its sound), disables the
		// collider, recycles the item and awards a boosted positive score.
		if(blood<=0){
			if(type!=ITEM_TYPE.BALLOON){
				SoundManager.PlaySound((int)Global.GAME_SOUND.Explode);
				if(GameUI.TNTBomb==null)
					GameUI.TNTBomb=Resources.Load("Effect/TNTBoxBomb");
				Transform chip;
				// Same pruning of the shared effect list as the tomato uses.
				for(int i=bombList.Count-1;i>=0;i--){
					chip=bombList[i];
					if(chip!=null){
						if(chip.childCount<=0){
							bombList.RemoveAt(i);
							Destroy(chip.gameObject);
						}
					}else{
						bombList.RemoveAt(i);
					}
				}
				chip=((GameObject)Instantiate(GameUI.TNTBomb)).transform;
				chip.position=trans.position;
				bombList.Add(chip);
			}else{
				SoundManager.PlaySound((int)Global.GAME_SOUND.Balloon);
			}
			collider.enabled=false;
			Game.instance.recycleItem(this);
			int tempScore=score;
			if(tempScore>0){
				if(LocalDB.curCarIdx==2 || PlayerCar.secondSkillId==2)
					tempScore=(int)(tempScore*1.5f);
				Global.updateScore(tempScore);
				GameUI.instance.showScore("+"+tempScore,trans.position);
			}
			return;
		}
		// Every hit restarts the timer, so a steady stream of bullets keeps the item red.
		hurtTime=0;
		if(hurtState)
			return;
		for(int i=hurtParts.Length-1;i>=0;i--)
			hurtParts[i].renderer.material.SetColor("_TintColor",Color.red);
		hurtState=true;
	}

	/// <summary>
	/// Clears the hurt tint 0.07 s after the last hit; called from checkHit.
	/// </summary>
	void updateState(){
		if(hurtTime>0.07f){
			hurtState=false;
			Material mat=null;
			for(int i=hurtParts.Length-1;i>=0;i--){
				mat=hurtParts[i].renderer.material;
				mat.SetColor("_TintColor",Color.white);
			}
		}else
			hurtTime+=Time.fixedDeltaTime;
	}

	/// <summary>
	/// Shared by every Item. A value of -1 or null means not filled yet, and reset fills each the
	/// first time.
	/// </summary>
	private static float carHeight=-1;
	private static PlayerCar player=null;
	private static Transform camTrans=null;
	private static float sceneHalfW=-1;//半个当前场景
	private static Vector3 shakePos=new Vector3(1,1,1);
	
	/// <summary>
	/// Explosion and splash effects spawned by any item; they are pruned lazily before each new
	/// spawn.
	/// </summary>
	private static List<Transform> bombList=new List<Transform>();
}
