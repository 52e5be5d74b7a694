/*
 * Pooled projectile. reset places and enables it, and FixedUpdate flies it forward and spins it.
 * It hands itself back through PlayerCar.instance.recycleBullet when it leaves the play area or
 * hits anything other than the listed pass-through items. Damage, step distance and the camera
 * references are statics shared by every bullet.
 */
using UnityEngine;
using NorvaDex.Utils;

public class Bullet : MonoBehaviour {

	public static float damage=0;
	[HideInInspector]
	public int id;
	Transform trans;
	private static Transform camBg = null;
	private static Transform camTrans=null;
	private static Vector3 moveDis = Vector3.zero;
	/// <summary>
	/// Starts disabled so FixedUpdate does nothing until reset is called.
	/// </summary>
	void Awake(){
		this.enabled = false;
		trans = transform;
	}

	void FixedUpdate()
	{

		trans.Translate(moveDis);
		Vector3 rot = trans.eulerAngles;
		rot.z-=5;
		trans.eulerAngles = rot;
		
		float x = trans.position.x;
		float z = trans.position.z;
		
		// Recycles when more than 30 units to either side, past the background's z, or behind the
		// camera.
		if(x < -30 || x > 30 || z > camBg.position.z || z < camTrans.position.z)
		{
			PlayerCar.instance.recycleBullet(this);
		}
	}
	
	void OnCollisionEnter(Collision info)
	{
		Item item = info.transform.GetComponent<Item>();
		if(item != null){
			// These item types let the bullet fly on; any other collider, including objects with
			// no Item, ends it.
			switch(item.type){
			case Item.ITEM_TYPE.CHANGE_AREO:
			case Item.ITEM_TYPE.CHANGE_SMALL:
			case Item.ITEM_TYPE.CHANGE_BOTTLE:
			case Item.ITEM_TYPE.FENCE:
			case Item.ITEM_TYPE.TOMATO:
			case Item.ITEM_TYPE.BANANA:
			case Item.ITEM_TYPE.SCENE_TURN_TRIGGER:
			case Item.ITEM_TYPE.HELP_TRIGGER:
			case Item.ITEM_TYPE.MAGNET:
			case Item.ITEM_TYPE.SUGAR:
			return;
			}
		}
		PlayerCar.instance.recycleBullet(this);
		
	}

	public void reset(Vector3 dir, Vector3 pos,int idx){
		if (Game.instance == null) {
			this.enabled = false;
			return ;
		}
		
		id=idx;
		this.enabled = true;
		trans = transform;
		trans.name="Bullet";
		trans.eulerAngles=Vector3.zero;
		// Spawns 1.5 units above and 5 units ahead of the given position.
		pos.y+=1.5f;
		pos.z+=5;
		trans.position=pos;
		rigidbody.velocity=Vector3.zero;
		rigidbody.angularVelocity=Vector3.zero;
		CommonUtil.SetActiveRecursively(gameObject, true);
		// The statics are filled only on the first reset after lvStart clears camBg. For example,
		// at weapon level 3 damage is base × 1.6, and with carSpeed 50 and a 0.02 s step each
		// bullet moves 4 units per step.
		if (camBg == null) {
			camBg = Game.instance.camBg;
			camTrans = Camera.mainCamera.transform;
			damage = Global.WEAPON_DAMAGE [LocalDB.curWeaponIdx]  * (1 + LocalDB.weaponLevel [LocalDB.curWeaponIdx]*0.2f);
			moveDis = Vector3.forward * (Game.carSpeed + 150) * Time.fixedDeltaTime;
		}
		
	}

	public static void lvStart(){
		camBg=null;
	}
	
	/// <summary>
	/// A non-negative index gives that weapon's base damage with no level bonus; the default of -1
	/// uses the current weapon and its level.
	/// </summary>
	public static void resetDamage(int weaponIndex=-1){
		if (weaponIndex>=0)
		{
			damage = Global.WEAPON_DAMAGE[weaponIndex];
			return;
		}
		damage = Global.WEAPON_DAMAGE[LocalDB.curWeaponIdx] * (1 + LocalDB.weaponLevel[LocalDB.curWeaponIdx] * 0.2f);
	}
}
