/*
 * Drives the player's car on every physics step. FixedUpdate spins the wheels, then finds the
 * current Scene segment by z, moves the car forward, clamps and tilts it, applies steering and
 * shooting, moves the camera and ticks the timed power-up states. Most flags and their timers are
 * static, so other classes read and set them, and instance points at the car that last ran init.
 * Form changes (small, bottle, oreoState, weapon test) lift the car to y 100, make the rigidbody
 * kinematic, show a shared change effect, and finish in a callback passed to IceTimer.Start.
 * Falling (droped) or passing the end scene leads to readyDie and showDie or to the completion
 * dialogs. init must run first, from Awake and again on revive, because it caches the transforms
 * and rigid.
 */
using System.Collections.Generic;
using NorvaDex.Patterns;
using NorvaDex.Utils;
using UnityEngine;

public class PlayerCar : MonoBehaviour
{
	/// <summary>
	/// Read from LocalDB.carSkill2Id in init. It is compared with the same numbers as
	/// LocalDB.curCarIdx in init, flashCar and eatBanana, so a second skill can switch on the same
	/// rule as a car index.
	/// </summary>
	public static int secondSkillId = -1;
	/// <summary>
	/// Set by init. The paused setter reads instance.rigid, so paused must not be set before some
	/// car has run init.
	/// </summary>
	public static PlayerCar instance;
	/// <summary>
	/// init clears this except on revive. FixedUpdate runs the driving step only while this is true
	/// and the car is not paused.
	/// </summary>
	public static bool isReady;
	public static bool flashState;
	public static bool dying;
	/// <summary>
	/// camDisZ and camHeight come from the camera's world position in the first init. reviseCamera
	/// keeps the camera at car z plus camDisZ and follows toward car y plus camHeight.
	/// </summary>
	public static float camDisZ;
	public static float camHeight;
	/// <summary>
	/// Forward speed in units per second, applied with Time.fixedDeltaTime. It also sets how far
	/// the wheels turn per step, and flashCar, setMoveSpeed and resetGravity change it.
	/// </summary>
	public static float moveSpeed;
	public static bool smallState;
	public static bool bottleState;
	public static bool oreoState;
	public static bool bananaState;
	public static bool magnetState;
	public static bool shieldState;
	/// <summary>
	/// Set once the car passes the start of the end scene. FixedUpdate then stops driving, and move
	/// switches to world-space translation.
	/// </summary>
	public static bool showComplete;
	/// <summary>
	/// Magnitude used whenever Physics.gravity is rewritten. Physics.gravity is global, so the
	/// circle and spiral gravity set in move acts on every rigidbody in the scene.
	/// </summary>
	private static float gravity = 20f;
	/// <summary>
	/// Multiplier that turns the accelerometer's y reading into a steering offset in updateCarPos.
	/// </summary>
	private float gravitySensor = 250f;
	[HideInInspector]
	public Transform camTrans;
	public Transform[] Wheels;
	[HideInInspector]
	public Transform trans;
	public Transform[] Bullets;
	private static bool _paused;
	/// <summary>
	/// Each state timer counts up in updateState by fixedDeltaTime. Writing 10000 to one makes its
	/// state end on the next step, because every threshold is 3 s or less.
	/// </summary>
	private static float smallStateTime;
	private static float bottleStateTime;
	private static float oreoStateTime;
	private static float bananaStateTime;
	private static float contraryOpTime;
	private static float flashStateTime;
	/// <summary>
	/// Kinematic flag saved by the first pause and restored on unpause. A second pause does not
	/// overwrite it with the forced true.
	/// </summary>
	private static bool pauseRigidKinematic;
	private Scene curScene;
	/// <summary>
	/// Cleared by resetGravity(true), so the step that froze gravity disables tilt clamping in
	/// reviseCar and steering in updateCarPos.
	/// </summary>
	private bool reviseCarAngle = true;
	/// <summary>
	/// Value -1 means no speed is saved. It holds the speed before a slowdown, so that
	/// resetGravity(..., true) or the flash easing can restore it.
	/// </summary>
	private float lastSpeed = -1f;
	/// <summary>
	/// Half the collider width. It insets the lane bounds so the whole car stays inside the scene
	/// width.
	/// </summary>
	private float halfCarW;
	private Rigidbody rigid;
	private List<Scene> scenes;
	private RaycastHit hit = default(RaycastHit);
	/// <summary>
	/// The Body renderer currently faded because it blocks the camera. It is restored by
	/// resetHitObj before another one is faded.
	/// </summary>
	private Transform lastHitObj;
	private List<Transform> props;
	/// <summary>
	/// endZ minus endHalfLen is the z where the run ends, in checkCurScene, and the cap for the
	/// revive position in readyRevive.
	/// </summary>
	private float endHalfLen = -1f;
	private float endZ;
	/// <summary>
	/// Accumulates fixed time so that GameUI.updateScore runs roughly every 0.2 s rather than every
	/// step.
	/// </summary>
	private float updateUITime;
	private int cubeLayer;
	private GameObject eatEffect;
	private Vector3 originScale = Vector3.one;
	/// <summary>
	/// Half of originScale, applied when the small state's change effect finishes.
	/// </summary>
	private Vector3 smallStateScale = Vector3.one;
	/// <summary>
	/// Holds the children of Body in the first slots, and the active weapon in the last slot, set
	/// by a non-revive init. This lets the weapon fly apart in showDie and snap back in
	/// readyRevive. partOriginPos and partOriginAngle are parallel arrays.
	/// </summary>
	private Transform[] carBodys;
	private float flashInterval;
	private Vector3 bananaAngleDis = Vector3.zero;
	/// <summary>
	/// partsDir and partsAngle are per-step offsets for each part during the death animation. A
	/// null partsDir means readyDie has not run since init.
	/// </summary>
	private Vector3[] partsDir;
	private Vector3[] partsAngle;
	private float dieStateTime;
	/// <summary>
	/// Pointer x at the previous drag step. Deltas are taken from it, so each step moves the car
	/// only by the new motion.
	/// </summary>
	private float mouseDownX;
	private bool mouseDown;
	/// <summary>
	/// True while a change effect plays. It blocks shooting and holds off the expiry of the small,
	/// bottle, oreoState and weaponTest states.
	/// </summary>
	private bool changing;
	private GameObject changeEffect;
	private bool contraryOpState;
	private bool _droped;
	private Transform dizzyStar;
	private Transform shadow;
	private Transform weapon;
	private bool canShoot;
	private float shootInterval;
	private float shootTime;
	private List<Bullet> bulletPool = new List<Bullet>();
	private float weaponShakeDis;
	private Transform magnetModel;
	private Transform shieldModel;
	private Transform oreoBody;
	private Vector3[] partOriginPos;
	private Vector3[] partOriginAngle;
	private int shootSound;
	/// <summary>
	/// y below which reviseCamera marks the car as dropped. init sets it 5 below
	/// Game.getOrnamentY().
	/// </summary>
	private float deadLine;
	/// <summary>
	/// Set by a revive flash. It keeps a slope scene from cutting that flash short.
	/// </summary>
	private bool reviving;
	/// <summary>
	/// Local positions of Weapon0 to Weapon2. shoot snaps the active weapon back to its slot before
	/// each recoil.
	/// </summary>
	private Vector3[] weaponOriginPos = new Vector3[3];
	private bool weaponTest;
	private float weaponTestTime;
	/// <summary>
	/// Index of the active weapon, even outside a weapon test. It selects the bullet prefab, the
	/// recoil origin and which test pool shoot takes from.
	/// </summary>
	private int weaponTestIndex;
	private Vector3 shieldOriginScale = Vector3.one;
	/// <summary>
	/// Pools for bullets with id 1 and id 2. recycleBullet routes by id and bulletPool holds id 0.
	/// </summary>
	private List<Bullet> bulletTest1Pool = new List<Bullet>();
	private List<Bullet> bulletTest2Pool = new List<Bullet>();

	private void Awake()
	{
		init();
	}

	private void FixedUpdate()
	{
		// Nothing moves while the loading screen is up or after completion. Movement after
		// completion comes only from the tweens started in checkCurScene.
		if (EndLoading.isLoading || showComplete)
		{
			return;
		}
		if (isReady && !_paused)
		{
			// The wheel turn per step is tied to the distance covered: moveSpeed times the fixed
			// step.
			float wheelAngle = moveSpeed * Time.fixedDeltaTime;
			for (int i = Wheels.Length - 1; i >= 0; i--)
			{
				Wheels[i].RotateAroundLocal(Vector3.right, wheelAngle);
			}
			// The scene is resolved before move so that move uses this step's curScene. move
			// checks again after translating.
			checkCurScene();
			move();
			reviseCar();
			updateCarPos();
			reviseCamera();
			updateState();
		}
		else
		{
			// While dying, only the parts animation and the state timers run, so form changes
			// still end.
			if (dying)
			{
				showDie();
				updateState();
				return;
			}
			// Dropping the drag while paused or not ready makes the next press set a fresh anchor
			// instead of jumping by the whole offset.
			mouseDown = false;
		}
	}

	/// <summary>
	/// Resets the car for a new run, or for a revive when isRevive is set. The first call also
	/// caches the camera, model parts and scales. Every call clears all state flags, reloads speed
	/// and end bounds from Game, and restores gravity. A revive keeps z and the current weapon and
	/// starts a blink. A new run places the car at z 0 and sets up the weapon, sound and shoot
	/// interval from LocalDB.
	/// </summary>
	public void init(bool isRevive = false)
	{
		trans = base.transform;
		// camTrans is null only on the first call, so the parts and scales are captured once and
		// later inits reuse them.
		if (camTrans == null)
		{
			Camera mainCamera = Camera.mainCamera;
			camTrans = mainCamera.transform;
			trans.name = "Car";
			camHeight = camTrans.position.y;
			camDisZ = camTrans.position.z;
			originScale = trans.localScale;
			smallStateScale = originScale * 0.5f;
			magnetModel = trans.Find("Magnet");
			shieldModel = trans.Find("ShieldModel");
			shieldOriginScale = shieldModel.localScale;
			Transform body = trans.Find("Body");
			// One slot more than Body has children. The last slot is filled with the weapon in the
			// non-revive branch.
			carBodys = new Transform[body.childCount + 1];
			partOriginPos = new Vector3[carBodys.Length];
			partOriginAngle = new Vector3[carBodys.Length];
			Transform part = null;
			for (int i = body.childCount - 1; i >= 0; i--)
			{
				part = body.GetChild(i);
				carBodys[i] = part;
				partOriginPos[i] = part.localPosition;
				partOriginAngle[i] = part.localEulerAngles;
			}
			shadow = trans.Find("Shadow");
			dizzyStar = trans.Find("DizzyStar");
			halfCarW = collider.bounds.extents.x;
		}
		contraryOpState = (_droped = false);
		// Chained assignment that clears all eight flags, including isReady and _paused, in one
		// statement.
		bananaState = (oreoState = (bottleState = (smallState = (flashState = (dying = (_paused = (isReady = false)))))));
		showComplete = false;
		flashInterval = (dieStateTime = 0f);
		instance = this;
		rigid = rigidbody;
		trans.localScale = originScale;
		trans.eulerAngles = Vector3.zero;
		scenes = Game.instance.scenes;
		moveSpeed = Game.carSpeed;
		endZ = Game.endSceneZ;
		endHalfLen = Game.endSceneHalf;
		lastSpeed = -1f;
		collider.enabled = true;
		rigid.isKinematic = false;
		// Restores downward gravity and unfreezes rotation in case the last run ended in a circle
		// or spiral scene.
		resetGravity(false);
		resetRigid();
		cubeLayer = LayerMask.NameToLayer("Cube");
		mouseDown = false;
		shootTime = 0f;
		enabled = true;
		partsDir = null;
		secondSkillId = LocalDB.carSkill2Id[LocalDB.curCarIdx];
		// The car index or the second skill id 5 starts the run with the shield on. Otherwise the
		// shield model is hidden.
		if (LocalDB.curCarIdx == 5 || secondSkillId == 5)
		{
			useShield(true);
		}
		else
		{
			shieldState = false;
			CommonUtil.SetActiveRecursively(shieldModel.gameObject, false);
		}
		CommonUtil.SetActiveSelf(dizzyStar.gameObject, false);
		CommonUtil.SetActiveRecursively(shadow.gameObject, true);
		// Every start is at lane centre x 0 and just above the road at y 0.2. A revive keeps the
		// current z.
		Vector3 position = trans.position;
		position.x = 0f;
		position.y = 0.2f;
		if (isRevive)
		{
			// A revive is ready at once and blinks through flashCar(0, true). That path skips life
			// loss and the speed halving.
			isReady = true;
			flashCar(0, true);
			SoundManager.ResumeMusic();
		}
		else
		{
			position.z = 0f;
			// Shooting is off only on level 0-0. updateCanShoot can turn it on later.
			if (SelectLevel.curSubLevel == 0 && SelectLevel.curBigLevel == 0)
			{
				canShoot = false;
			}
			else
			{
				canShoot = true;
			}
			magnetState = false;
			deadLine = Game.instance.getOrnamentY() - 5f;
			weapon = trans.Find("Weapon");
			// Caches all three weapon slots before one is chosen, so changeWeapon and shoot can
			// use any index.
			for (int i = 0; i < 3; i++)
			{
				weaponOriginPos[i] = weapon.Find("Weapon" + i).localPosition;
			}
			// The order is deliberate. Everything under Weapon is hidden, the container alone is
			// shown again, then only the chosen child is shown with its children.
			CommonUtil.SetActiveRecursively(weapon.gameObject, false);
			CommonUtil.SetActiveRecursively(magnetModel.gameObject, false);
			CommonUtil.SetActiveSelf(weapon.gameObject, true);
			weapon = weapon.Find("Weapon" + LocalDB.curWeaponIdx);
			CommonUtil.SetActiveRecursively(weapon.gameObject, true);
			// The weapon takes the last carBodys slot, so it explodes and resets with the body
			// parts.
			int count = carBodys.Length;
			carBodys[count - 1] = weapon;
			partOriginPos[count - 1] = weapon.localPosition;
			partOriginAngle[count - 1] = weapon.localEulerAngles;
			shootInterval = Global.SHOOT_INTERVAL[LocalDB.curWeaponIdx];
			// Recoil distance grows with the weapon index: 1, 1.5 and 2 for indexes 0, 1 and 2.
			weaponShakeDis = 1f + LocalDB.curWeaponIdx * 0.5f;
			if (LocalDB.curWeaponIdx == 0)
			{
				shootSound = 2;
			}
			else if (LocalDB.curWeaponIdx == 1)
			{
				shootSound = 3;
			}
			else
			{
				shootSound = 4;
			}
			weaponTestIndex = LocalDB.curWeaponIdx;
		}
		trans.position = position;
		weaponTest = false;
	}

	private void move()
	{
		// The change effect follows the car's x and z but keeps its own height.
		if (changing)
		{
			Vector3 position = changeEffect.transform.position;
			position.x = trans.position.x;
			position.z = trans.position.z;
			changeEffect.transform.position = position;
		}
		float step = moveSpeed * Time.fixedDeltaTime;
		float z = trans.position.z;
		// In these states the car may be yawed (the banana spin, the oreoState prop turned 180,
		// the completion turn), so moving in world space keeps it on the z axis. Otherwise the car
		// moves along its own forward, so steering yaw adds sideways drift.
		if (oreoState || bananaState || showComplete)
		{
			trans.Translate(Vector3.forward * step, Space.World);
		}
		else
		{
			trans.Translate(Vector3.forward * step);
		}
		if (!showComplete)
		{
			z = trans.position.z;
			// Global.distance keeps the greatest z reached, so moving backwards never lowers it.
			if (z > Global.distance)
			{
				Global.distance = z;
			}
			if (updateUITime > 0.2f)
			{
				GameUI.instance.updateScore(z);
				updateUITime = 0f;
			}
			else
			{
				updateUITime += Time.fixedDeltaTime;
			}
		}
		if (curScene != null)
		{
			Vector3 down = trans.TransformDirection(Vector3.down);
			// Circle scenes: a 5-unit ray along the car's own down finds the surface under it, so
			// gravity and rotation can follow a curved track.
			if (curScene.isCircle)
			{
				if (lastSpeed < 0f && moveSpeed > 0f)
				{
					lastSpeed = moveSpeed;
				}
				if (Physics.Raycast(trans.position, down, out hit, 5f))
				{
					// On a Cube hit, gravity is pointed into that cube (opposite its up) and the
					// car eases 30% per step toward the cube's rotation. reset 0 keeps this custom
					// gravity.
					if (hit.transform.name.Equals("Cube"))
					{
						resetGravity(true, 0, false);
						Physics.gravity = hit.transform.up * -gravity;
						trans.rotation = Quaternion.Lerp(trans.rotation, hit.transform.rotation, 0.3f);
					}
					else
					{
						// Another surface inside the cube span freezes rotation and levels the car
						// by 5% per step. Outside the span, normal gravity and free rotation
						// return.
						float carZ = trans.position.z;
						if (carZ >= curScene.fistCube.position.z && carZ <= curScene.lastCube.position.z)
						{
							resetGravity(true);
							trans.rotation = Quaternion.Lerp(trans.rotation, Quaternion.Euler(Vector3.zero), 0.05f);
						}
						else
						{
							resetGravity(false);
						}
					}
				}
				else
				{
					// With nothing under the car inside the span, speed eases 10% per step toward
					// 50 while the car levels out.
					float carZ = trans.position.z;
					if (carZ >= curScene.fistCube.position.z && carZ <= curScene.lastCube.position.z)
					{
						setMoveSpeed(50f);
						resetGravity(true);
						trans.rotation = Quaternion.Lerp(trans.rotation, Quaternion.Euler(Vector3.zero), 0.05f);
					}
					else
					{
						resetGravity(false);
					}
				}
				// Velocity moving against gravity by more than 0.05 is replaced by a small push
				// toward gravity. This keeps the car pressed to the track instead of bouncing off
				// it.
				if (!rigid.isKinematic)
				{
					if (Physics.gravity.y < 0f)
					{
						if (rigid.velocity.y > 0.05f)
						{
							rigid.velocity = Vector3.down * 0.2f;
						}
					}
					else if (rigid.velocity.y < -0.05f)
					{
						rigid.velocity = Vector3.up * 0.2f;
					}
				}
				down = trans.position;
				// Past the scene centre minus a quarter of HalfLength, a car left of x 1 is pushed
				// right by boundWidth × dt × 0.4. For example, width 10 and dt 0.02 give 0.08 per
				// step.
				if (down.z > curScene.transform.position.z - curScene.HalfLength * 0.5f && down.x < 1f)
				{
					down.x += curScene.boundWidth * Time.fixedDeltaTime * 0.4f;
					trans.position = down;
				}
			}
			else if (curScene.isSpiral)
			{
				// Spiral scenes: gravity follows the hit surface's normal, and the car is rolled
				// around its forward axis by angle × 0.007, only when angle comes out negative.
				if (Physics.Raycast(trans.position, down, out hit, 5f))
				{
					Physics.gravity = hit.normal.normalized * -gravity;
					float angle = Vector3.Angle(trans.TransformDirection(Vector3.up), hit.normal.normalized);
					if (Vector3.Cross(trans.up, hit.normal.normalized).z < 0f)
					{
						angle *= -angle;
					}
					if (angle < 0f)
					{
						trans.RotateAround(trans.position, trans.forward, angle * 0.007f);
					}
					resetGravity(true, 0, false);
				}
				else
				{
					resetGravity(false);
				}
				if (lastSpeed < 0f && moveSpeed > 0f)
				{
					lastSpeed = moveSpeed;
				}
				if (!rigid.isKinematic)
				{
					if (Physics.gravity.y < 0f)
					{
						if (rigid.velocity.y > 0.05f)
						{
							rigid.velocity = Vector3.down * 0.2f;
						}
					}
					else if (rigid.velocity.y < -0.05f)
					{
						rigid.velocity = Vector3.up * 0.2f;
					}
				}
				down = trans.position;
				// Left of x -3, the car is pushed right by boundWidth × dt × 2, five times the
				// circle push.
				if (down.x < -3f)
				{
					down.x += curScene.boundWidth * Time.fixedDeltaTime * 2f;
					trans.position = down;
				}
			}
		}
		// Checked again after the translation so that the new z picks the scene before reviseCar
		// clamps against it.
		checkCurScene();
	}

	/// <summary>
	/// Without immediate, this moves 10% of the way each call. For example, 30 toward 50 gives 32,
	/// so repeated calls approach the target.
	/// </summary>
	private void setMoveSpeed(float speed, bool immediate = false)
	{
		if (immediate)
		{
			moveSpeed = speed;
		}
		else
		{
			moveSpeed = Mathf.Lerp(moveSpeed, speed, 0.1f);
		}
	}

	/// <summary>
	/// freeze locks rigidbody rotation and stops reviseCar and updateCarPos from adjusting angles.
	/// reset 1 restores plain downward gravity. resetSpeed gives back lastSpeed and clears it,
	/// except while flashing, where updateState eases the speed back instead.
	/// </summary>
	private void resetGravity(bool freeze, int reset = 1, bool resetSpeed = false)
	{
		if (freeze)
		{
			rigid.freezeRotation = true;
			reviseCarAngle = false;
		}
		else
		{
			rigid.freezeRotation = false;
			reviseCarAngle = true;
		}
		if (reset == 1)
		{
			Physics.gravity = Vector3.down * gravity;
		}
		if (resetSpeed && lastSpeed > 0f && !flashState)
		{
			moveSpeed = lastSpeed;
			lastSpeed = -1f;
		}
	}

	private void reviseCamera()
	{
		Vector3 position = camTrans.position;
		Vector3 target = trans.position + new Vector3(0f, camHeight, 0f);
		Vector3 diff = position - target;
		float followStep = 0.08f;
		// The horizontal step grows with the gap, by a dt fraction. For example, a gap of 5 and dt
		// 0.02 give 0.08 + 0.1 = 0.18 per step. A gap inside that step snaps exactly.
		followStep = Mathf.Lerp(followStep, followStep + Mathf.Abs(diff.x), Time.fixedDeltaTime);
		// diff is camera minus target, so a positive x means the camera is to the right and must
		// move left.
		if (diff.x > followStep)
		{
			position.x -= followStep;
		}
		else if (diff.x < -followStep)
		{
			position.x += followStep;
		}
		else
		{
			position.x = target.x;
		}
		float y = trans.position.y;
		// Below y -20 the camera stops following and only the drop is raised.
		if (y > -20f)
		{
			if (oreoState)
			{
				position.z = target.z + camDisZ - 20f;
			}
			else
			{
				position.z = target.z + camDisZ;
			}
			// Above y 50 the height is not followed, so the flash blink and form changes at y 100
			// leave the camera in place. Below that, height moves at most 3 units per step.
			if (y < 50f)
			{
				if (diff.y > 3f)
				{
					position.y -= 3f;
				}
				else if (diff.y < -3f)
				{
					position.y += 3f;
				}
				else
				{
					position.y = target.y;
				}
			}
			// _droped guards the setter, which would otherwise rerun the fall logic every step.
			if (!_droped && y < deadLine)
			{
				droped = true;
			}
		}
		else if (!_droped)
		{
			droped = true;
		}
		camTrans.position = position;
	}

	/// <summary>
	/// Keeps the car inside the current scene's width. When a tilt is allowed, it also limits each
	/// Euler axis to ±10 degrees and stops any spin.
	/// </summary>
	private void reviseCar()
	{
		if (curScene == null)
		{
			return;
		}
		Vector3 position = trans.position;
		float centerX = curScene.transform.position.x;
		float halfBound = curScene.boundWidth * 0.5f;
		float minX = 0f;
		float maxX = 0f;
		// For example, centre 0, boundWidth 10 and halfCarW 1 give bounds -4 and 4. A circle scene
		// lowers the minimum by 1.1 halfCarW, to -5.1.
		minX = centerX - halfBound + halfCarW;
		maxX = centerX + halfBound - halfCarW;
		if (curScene.isCircle)
		{
			minX -= halfCarW * 1.1f;
		}
		else if (curScene.isSpiral)
		{
			// In a spiral, more than two half-widths outside the normal bounds counts as a fall,
			// -6 or 6 in the example. Only then are the bounds widened by ten half-widths, to -14
			// and 14.
			bool outOfBounds = false;
			if (position.x < minX - halfCarW * 2f)
			{
				outOfBounds = true;
			}
			else if (position.x > maxX + halfCarW * 2f)
			{
				outOfBounds = true;
			}
			if (outOfBounds && !_droped)
			{
				droped = true;
			}
			minX -= halfCarW * 10f;
			maxX += halfCarW * 10f;
		}
		// A clamped car is straightened and its spin removed, so it does not keep pushing against
		// the edge.
		if (position.x < minX)
		{
			trans.eulerAngles = Vector3.zero;
			position.x = minX;
			if (!rigid.isKinematic)
			{
				rigid.angularVelocity = Vector3.zero;
			}
		}
		else if (position.x > maxX)
		{
			trans.eulerAngles = Vector3.zero;
			position.x = maxX;
			if (!rigid.isKinematic)
			{
				rigid.angularVelocity = Vector3.zero;
			}
		}
		trans.position = position;
		if (!reviseCarAngle || curScene.isSpiral)
		{
			return;
		}
		if (!oreoState && !bananaState)
		{
			Vector3 eulerAngles = trans.eulerAngles;
			float angle = 0f;
			// Mathf.DeltaAngle maps the 0 to 360 Euler value to -180 to 180, so 350 reads as -10
			// and the clamp works on both sides of zero.
			angle = Mathf.DeltaAngle(0f, eulerAngles.z);
			if (angle > 10f)
			{
				eulerAngles.z = 10f;
			}
			else if (angle < -10f)
			{
				eulerAngles.z = -10f;
			}
			angle = Mathf.DeltaAngle(0f, eulerAngles.x);
			if (angle > 10f)
			{
				eulerAngles.x = 10f;
			}
			else if (angle < -10f)
			{
				eulerAngles.x = -10f;
			}
			angle = Mathf.DeltaAngle(0f, eulerAngles.y);
			if (angle > 10f)
			{
				eulerAngles.y = 10f;
			}
			else if (angle < -10f)
			{
				eulerAngles.y = -10f;
			}
			trans.eulerAngles = eulerAngles;
		}
		if (!rigid.isKinematic)
		{
			rigid.angularVelocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Reads steering and handles shooting, then clamps x to the same bounds as reviseCar. An early
	/// return on a clamp skips the turn for that step.
	/// </summary>
	private void updateCarPos()
	{
		float offset = 0f;
		if (LocalDB.useGravitySensor)
		{
			// For example, acceleration y -0.2 and dt 0.02 give 0.2 × 250 × 0.02 = 1.0, which turn
			// turns into a 15 degree yaw.
			offset = -Input.acceleration.y * gravitySensor * Time.fixedDeltaTime;
		}
		else if (mouseDown)
		{
			// The finger is read as held: a press or a release counts for one frame only, and a
			// frame may hold no physics step.
			if (!Input.GetMouseButton(0))
			{
				mouseDown = false;
			}
			else
			{
				Vector3 mousePosition = Input.mousePosition;
				// A drag moves x directly by the pointer delta times LocalDB.mouseMoveRatio.
				// offset stays 0, so a drag never yaws the car.
				float moveX = (mousePosition.x - mouseDownX) * LocalDB.mouseMoveRatio;
				mousePosition = trans.position;
				// On a spiral, left of x -4, leftward drag is ignored.
				if (curScene.isSpiral && mousePosition.x < -4f && moveX < 0f)
				{
					moveX = 0f;
				}
				// Reversed controls invert the drag direction. The sensor offset is inverted
				// further down.
				if (!contraryOpState)
				{
					mousePosition.x += moveX;
				}
				else
				{
					mousePosition.x -= moveX;
				}
				trans.position = mousePosition;
				mouseDownX = Input.mousePosition.x;
			}
		}
		else if (Input.GetMouseButton(0))
		{
			mouseDown = true;
			mouseDownX = Input.mousePosition.x;
		}
		// The shot timer runs only while shooting is allowed and no prop form or change effect is
		// active, so a shot fires once shootInterval has passed.
		if (canShoot && !bottleState && !oreoState && !changing)
		{
			if (shootTime > shootInterval)
			{
				shootTime = 0f;
				shoot();
			}
			else
			{
				shootTime += Time.fixedDeltaTime;
			}
		}
		float centerX = curScene.transform.position.x;
		float halfBound = curScene.boundWidth * 0.5f;
		float minX = centerX - halfBound + halfCarW;
		float maxX = centerX + halfBound - halfCarW;
		float carX = trans.position.x;
		if (curScene.isCircle)
		{
			minX -= halfCarW * 1.1f;
		}
		else if (curScene.isSpiral)
		{
			minX -= halfCarW * 10f;
			maxX += halfCarW * 10f;
		}
		if (carX < minX)
		{
			trans.eulerAngles = Vector3.zero;
			Vector3 position = trans.position;
			position.x = minX;
			trans.position = position;
			if (!rigid.isKinematic)
			{
				rigid.angularVelocity = Vector3.zero;
			}
			return;
		}
		if (carX > maxX)
		{
			trans.eulerAngles = Vector3.zero;
			Vector3 position = trans.position;
			position.x = maxX;
			trans.position = position;
			if (!rigid.isKinematic)
			{
				rigid.angularVelocity = Vector3.zero;
			}
			return;
		}
		if (!reviseCarAngle)
		{
			return;
		}
		// Only the accelerometer offset is inverted here. The drag was inverted above.
		if (contraryOpState)
		{
			offset = -offset;
		}
		if (curScene.isSpiral && carX < -4f && offset < 0f)
		{
			offset = 0f;
		}
		// In the normal form the offset sets the yaw. In the banana or oreoState forms, the sign
		// alone sidesteps the car 0.15 units per step.
		if (!bananaState && !oreoState)
		{
			turn(offset);
			return;
		}
		Vector3 pos = trans.position;
		if (offset > 0f)
		{
			pos.x = trans.position.x + 0.15f;
		}
		else if (offset < 0f)
		{
			pos.x = trans.position.x - 0.15f;
		}
		trans.position = pos;
	}

	/// <summary>
	/// Sets the yaw absolutely to x × 15 degrees and does not add to it. A zero offset leaves the
	/// current yaw unchanged.
	/// </summary>
	public void turn(float x)
	{
		if (!Mathf.Approximately(x, 0f))
		{
			Vector3 eulerAngles = trans.eulerAngles;
			eulerAngles.y = x * 15f;
			trans.eulerAngles = eulerAngles;
		}
	}

	private void checkCurScene()
	{
		int count = scenes.Count;
		Vector3 position = trans.position;
		float z = position.z;
		float sceneZ = 0f;
		float halfLen = 0f;
		Scene found = null;
		// The first scene in list order whose z range contains the car wins. If none does,
		// curScene keeps its last value.
		for (int i = 0; i < count; i++)
		{
			Scene scene = scenes[i];
			if (scene != null)
			{
				halfLen = scene.HalfLength;
				sceneZ = scene.transform.position.z;
				if (z >= sceneZ - halfLen && z <= sceneZ + halfLen)
				{
					found = scene;
					break;
				}
			}
		}
		position = trans.position;
		if (found != null)
		{
			// On entering a new scene, gravity and the saved speed are restored. A car still on
			// the road is then levelled and given a small velocity toward gravity.
			if (curScene != found)
			{
				resetGravity(false, 1, true);
				if (!_droped)
				{
					if (!oreoState && !bananaState)
					{
						trans.eulerAngles = Vector3.zero;
					}
					if (!rigid.isKinematic)
					{
						Vector3 curGravity = Physics.gravity;
						float y = curGravity.y;
						if (y > 0f)
						{
							rigid.velocity = Vector3.up * 0.2f;
						}
						else
						{
							rigid.velocity = Vector3.down * 0.2f;
						}
						rigid.angularVelocity = Vector3.zero;
					}
					// Entering a spiral eases x 20% toward the centre and hides the shadow.
					if (found.isSpiral)
					{
						position.x = Mathf.Lerp(position.x, 0f, 0.2f);
						trans.position = position;
						CommonUtil.SetActiveSelf(shadow.gameObject, false);
					}
					else
					{
						CommonUtil.SetActiveSelf(shadow.gameObject, true);
					}
				}
			}
			// A slope scene ends every timed form on the next updateState. A flash from a revive
			// is the exception and runs its full 3 s.
			if (found.hasSlope)
			{
				if (bottleState)
				{
					bottleStateTime = 10000f;
				}
				if (oreoState)
				{
					oreoStateTime = 10000f;
				}
				if (flashState && !reviving)
				{
					flashStateTime = 10000f;
				}
				if (smallState)
				{
					smallStateTime = 10000f;
				}
			}
			curScene = found;
		}
		Vector3 up = trans.TransformDirection(Vector3.up);
		// The line from one unit above the car to the camera finds blocking geometry on cubeLayer
		// (a layer index, so the mask is its bit). Blocking bodies with _TintColor fade to 40%
		// alpha, and one at a time is restored.
		position.y += up.y;
		if (Physics.Linecast(position, camTrans.position, out hit, 1 << cubeLayer))
		{
			Transform hitTrans = hit.transform;
			if (hitTrans.name.Equals("Body"))
			{
				Material material = hitTrans.renderer.material;
				if (material.HasProperty("_TintColor"))
				{
					if (hitTrans != lastHitObj)
					{
						if (lastHitObj != null)
						{
							resetHitObj();
						}
						Color color = material.GetColor("_TintColor");
						color.a = 0.4f;
						material.SetColor("_TintColor", color);
						lastHitObj = hitTrans;
					}
				}
				else if (lastHitObj != null)
				{
					resetHitObj();
				}
			}
			else if (lastHitObj != null)
			{
				resetHitObj();
			}
		}
		else if (lastHitObj != null)
		{
			resetHitObj();
		}
		// Nothing below runs until z reaches the end scene's near edge.
		if (!(position.z >= endZ - endHalfLen))
		{
			return;
		}
		if (_droped)
		{
			// A dropped car at the end fails the run, unless the revive dialog is already showing.
			if (!ReviveDlg.isShow)
			{
				useShield(false);
				GameUI.instance.updateLife(-5, false, true);
				paused = (dying = true);
				Game.instance.failed(true, false);
			}
			return;
		}
		if (showComplete)
		{
			return;
		}
		// showComplete makes this block run once. Velocity can only be zeroed on a non-kinematic
		// body, so kinematic is switched off, the velocity cleared, then kinematic switched back
		// on.
		showComplete = true;
		rigid.isKinematic = false;
		rigid.velocity = Vector3.zero;
		rigid.angularVelocity = Vector3.zero;
		rigid.isKinematic = true;
		position = trans.position;
		position.z += 10f;
		// The side comes from x cut toward zero, so only x of 1 or more turns to -180. For
		// example, x 0.7 gives 0 and turns to 180.
		int side = (int)position.x;
		position.x = 0f;
		position.y = 0.2f;
		trans.positionTo(0.5f, position, false);
		position = Vector3.zero;
		position.y = 0f;
		trans.eulerAngles = position;
		if (side > 0)
		{
			position.y = -180f;
		}
		else
		{
			position.y = 180f;
		}
		// Ends the timed forms and stops the spin and reversed controls so the car shows in its
		// normal state.
		if (flashState)
		{
			flashStateTime = 10000f;
		}
		if (oreoState)
		{
			oreoStateTime = 10000f;
		}
		if (bottleState)
		{
			bottleStateTime = 10000f;
		}
		if (smallState)
		{
			smallStateTime = 10000f;
		}
		bananaState = (contraryOpState = false);
		trans.eulerAnglesTo(0.5f, position, false).setOnCompleteHandler(delegate
		{
			float x = 0f;
			// With shopShowSecretCar, x is 0, so there is never a secret-car roll. Otherwise x
			// above 0.75, about a 25% chance, sends SHOW_SECRET_CAR_DLG instead of
			// SHOW_COMPLETE_DLG. Level 0-2 always sends SHOW_GIFT_DLG.
			x = ((!LocalDB.shopShowSecretCar) ? UnityEngine.Random.Range(0f, 1f) : 0f);
			if (SelectLevel.curBigLevel == 0 && SelectLevel.curSubLevel == 2)
			{
				x = 0f;
				Facade.Instance.SendNotification(Notifications.SHOW_GIFT_DLG, true);
			}
			else if (x <= 0.75f)
			{
				Facade.Instance.SendNotification(Notifications.SHOW_COMPLETE_DLG, true);
			}
			if (x > 0.75f)
			{
				Facade.Instance.SendNotification(Notifications.SHOW_SECRET_CAR_DLG);
			}
		});
	}

	/// <summary>
	/// Sets alpha to 1, whatever the alpha was before fading.
	/// </summary>
	private void resetHitObj()
	{
		Material material = lastHitObj.renderer.material;
		Color color = material.GetColor("_TintColor");
		color.a = 1f;
		material.SetColor("_TintColor", color);
		lastHitObj = null;
	}

	/// <summary>
	/// Each step adds the stored offsets to every part, so the pieces drift apart. Until readyDie
	/// fills partsDir, nothing happens.
	/// </summary>
	public void showDie()
	{
		if (partsDir == null)
		{
			return;
		}
		Transform part = null;
		for (int i = partsDir.Length - 1; i >= 0; i--)
		{
			part = carBodys[i];
			if (part != null)
			{
				part.localPosition += partsDir[i];
				part.localEulerAngles += partsAngle[i];
			}
		}
		if (!ReviveDlg.isShow)
		{
			// The camera pulls along z at 20 units per second for 1.5 s, about 75 steps at dt
			// 0.02, then the failure is reported. The timer waits while the revive dialog is
			// showing.
			if (dieStateTime > 1.5f)
			{
				dieStateTime = 0f;
				Game.instance.failed(true, true);
			}
			else
			{
				Vector3 position = camTrans.position;
				position.z += 20f * Time.fixedDeltaTime;
				camTrans.position = position;
				dieStateTime += Time.fixedDeltaTime;
			}
		}
	}

	/// <summary>
	/// Starts the death. It ends all timed forms, stops physics and collisions, removes 5 life and
	/// plays the explosion. The part offsets are drawn once.
	/// </summary>
	public void readyDie()
	{
		smallStateTime = 10000f;
		oreoStateTime = 10000f;
		bottleStateTime = 10000f;
		flashStateTime = 10000f;
		dieStateTime = 0f;
		dying = true;
		paused = true;
		rigid.isKinematic = true;
		collider.enabled = false;
		GameUI.instance.hideAllStar();
		GameUI.instance.updateLife(-5, false, true);
		if (partsDir == null)
		{
			Vector3 dir = Vector3.zero;
			partsDir = new Vector3[carBodys.Length];
			partsAngle = new Vector3[partsDir.Length];
			// dir is reused: partsDir[i] keeps the x drawn for this part and the z drawn for the
			// part before it, which is 0 for the first. partsAngle[i] is ten times the fully
			// updated dir.
			for (int i = carBodys.Length - 1; i >= 0; i--)
			{
				dir.x = UnityEngine.Random.Range(-0.2f, 0.2f);
				partsDir[i] = dir;
				dir.z = UnityEngine.Random.Range(-0.1f, 0.15f);
				partsAngle[i] = dir * 10f;
			}
			CommonUtil.SetActiveSelf(shadow.gameObject, false);
			CommonUtil.SetActiveSelf(dizzyStar.gameObject, false);
		}
		SoundManager.PlaySound((int)Global.GAME_SOUND.Explode);
	}

	private void updateState()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		if (flashState)
		{
			// While flashing, the speed halved by flashCar eases 5% per step back toward
			// lastSpeed.
			if (lastSpeed > 0f)
			{
				moveSpeed = Mathf.Lerp(moveSpeed, lastSpeed, 0.05f);
			}
			if (!showComplete && !_droped)
			{
				// Blinking: every 0.1 s the car jumps between y 0.2 and y 100, where it is out of
				// reach and out of view of the camera.
				if (flashInterval > 0.1f)
				{
					flashInterval = 0f;
					Vector3 position = trans.position;
					if (position.y > 50f)
					{
						position.y = 0.2f;
						trans.position = position;
					}
					else
					{
						position.y = 100f;
						trans.position = position;
					}
				}
				else
				{
					flashInterval += fixedDeltaTime;
				}
			}
			// After 3 s the flash ends. The scale for the current form comes back, and physics
			// resumes unless a prop form is active. A car on the road is reset to y 0.2 with the
			// saved speed.
			if (flashStateTime > 3f)
			{
				flashStateTime = 0f;
				flashState = false;
				if (smallState)
				{
					trans.localScale = smallStateScale;
				}
				else
				{
					trans.localScale = originScale;
				}
				if (!bottleState && !oreoState)
				{
					rigid.isKinematic = false;
				}
				reviving = false;
				if (!_droped)
				{
					resetGravity(false, 1, true);
					if (!rigid.isKinematic)
					{
						rigid.velocity = Vector3.zero;
						rigid.angularVelocity = Vector3.zero;
					}
					Vector3 position = trans.position;
					position.y = 0.2f;
					trans.position = position;
				}
			}
			else
			{
				flashStateTime += fixedDeltaTime;
			}
		}
		if (smallState)
		{
			// The small state ends after 3 s, once no change effect is playing. While dying or
			// complete it ends at once, with no effect and a callback delay of 0.
			if (smallStateTime > 3f && !changing)
			{
				smallStateTime = 0f;
				float delta = 0.3f;
				if (dying || showComplete)
				{
					smallState = false;
					changing = false;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					dieStateTime = 0f;
					delta = 0f;
				}
				else
				{
					changing = true;
					showChange(5f, true);
				}
				Vector3 pos = trans.position;
				pos.y = 100f;
				trans.position = pos;
				rigid.isKinematic = true;
				IceTimer.Start(delta, 1, null, delegate
				{
					smallState = false;
					changing = false;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					if (!_droped)
					{
						if (!bottleState && !oreoState && !flashState)
						{
							rigid.isKinematic = false;
							// After a visible change, the car lands where the effect is. With no
							// effect, it stays where it is.
							if (delta > 0.1f)
							{
								pos = changeEffect.transform.position;
							}
							else
							{
								pos = trans.position;
							}
							pos.y = 0.2f;
							trans.position = pos;
						}
						trans.localScale = originScale;
						trans.eulerAngles = Vector3.zero;
						if (!rigid.isKinematic)
						{
							rigid.velocity = Vector3.zero;
							rigid.angularVelocity = Vector3.zero;
						}
					}
				}, true);
			}
			else
			{
				smallStateTime += fixedDeltaTime;
			}
		}
		if (bottleState)
		{
			// Ending the bottle form shrinks the prop to near zero, then the callback moves the
			// car's own transform to the landing point and destroys the prop.
			if (bottleStateTime > 3f && !changing)
			{
				bottleStateTime = 0f;
				float delta = 0.3f;
				if (dying || showComplete)
				{
					bottleState = false;
					changing = false;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					dieStateTime = 0f;
					delta = 0f;
				}
				else
				{
					changing = true;
					showChange(5f, true);
				}
				trans.localScale = Vector3.one * 0.001f;
				IceTimer.Start(delta, 1, null, delegate
				{
					bottleState = false;
					changing = false;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					// transform here is this component's own transform, that is the car, while
					// trans is still the prop. The destroy runs before trans is pointed back at
					// the car.
					Transform carTrans = transform;
					carTrans.localScale = originScale;
					Vector3 pos = trans.position;
					if (delta > 0.1f)
					{
						pos = changeEffect.transform.position;
					}
					else
					{
						pos.y = 0.2f;
					}
					pos.y = 0.2f;
					carTrans.position = pos;
					carTrans.eulerAngles = Vector3.zero;
					rigid.isKinematic = false;
					if (!rigid.isKinematic)
					{
						rigid.velocity = Vector3.zero;
						rigid.angularVelocity = Vector3.zero;
					}
					UnityEngine.Object.Destroy(trans.gameObject);
					trans = carTrans;
				}, true);
			}
			else
			{
				bottleStateTime += fixedDeltaTime;
			}
		}
		if (oreoState)
		{
			if (oreoStateTime > 3f && !changing)
			{
				oreoStateTime = 0f;
				float delta = 0.3f;
				if (dying || showComplete)
				{
					oreoState = false;
					changing = false;
					oreoBody = null;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					dieStateTime = 0f;
					delta = 0f;
				}
				else
				{
					changing = true;
					showChange(5f, true);
				}
				trans.localScale = Vector3.one * 0.001f;
				IceTimer.Start(delta, 1, null, delegate
				{
					oreoState = false;
					changing = false;
					oreoBody = null;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					Transform carTrans = transform;
					carTrans.localScale = originScale;
					Vector3 pos = trans.position;
					if (delta > 0.1f)
					{
						pos = changeEffect.transform.position;
					}
					else
					{
						pos.y = 0.2f;
					}
					pos.y = 0.2f;
					carTrans.position = pos;
					carTrans.eulerAngles = Vector3.zero;
					rigid.isKinematic = false;
					if (!rigid.isKinematic)
					{
						rigid.velocity = Vector3.zero;
						rigid.angularVelocity = Vector3.zero;
					}
					UnityEngine.Object.Destroy(trans.gameObject);
					trans = carTrans;
				}, true);
			}
			else
			{
				oreoStateTime += fixedDeltaTime;
				// While oreoState lasts, the prop's Body rolls forward in step with moveSpeed.
				if (oreoBody != null)
				{
					oreoBody.RotateAroundLocal(Vector3.left, moveSpeed * fixedDeltaTime);
				}
			}
		}
		if (bananaState)
		{
			// The banana spin is short: 0.8 s of yaw by ±8 degrees per step, about 40 steps at dt
			// 0.02. Physics resumes unless a flash or oreoState holds it.
			if (bananaStateTime > 0.8f)
			{
				bananaStateTime = 0f;
				bananaState = false;
				if (!flashState && !oreoState)
				{
					rigid.isKinematic = false;
				}
				if (!rigid.isKinematic && !_droped)
				{
					rigid.velocity = Vector3.zero;
					rigid.angularVelocity = Vector3.zero;
					// The spin leaves a yaw, which is cleared only on plain scenes. Circle and
					// spiral scenes set rotation themselves in move.
					if (!curScene.isCircle && !curScene.isSpiral)
					{
						trans.eulerAngles = Vector3.zero;
					}
				}
			}
			else
			{
				bananaStateTime += fixedDeltaTime;
				trans.eulerAngles += bananaAngleDis;
			}
		}
		if (contraryOpState)
		{
			// Reversed controls last 3 s while the dizzy star spins 5 degrees per step.
			if (contraryOpTime > 3f)
			{
				contraryOpTime = 0f;
				contraryOpState = false;
				CommonUtil.SetActiveSelf(dizzyStar.gameObject, false);
			}
			else
			{
				contraryOpTime += fixedDeltaTime;
				Vector3 localEulerAngles = dizzyStar.localEulerAngles;
				localEulerAngles.y += 5f;
				dizzyStar.localEulerAngles = localEulerAngles;
			}
		}
		if (magnetState)
		{
			Vector3 localEulerAngles = magnetModel.localEulerAngles;
			localEulerAngles.y += 5f;
			magnetModel.localEulerAngles = localEulerAngles;
		}
		if (shieldState)
		{
			Vector3 localEulerAngles = shieldModel.localEulerAngles;
			localEulerAngles.y += 10f;
			shieldModel.localEulerAngles = localEulerAngles;
		}
		if (weaponTest)
		{
			// The weapon test lasts 10 s. changeWeapon() with no argument then returns to the
			// weapon stored in LocalDB.
			if (weaponTestTime > 10f && !changing)
			{
				weaponTestTime = 0f;
				float delta = 0.3f;
				if (dying || showComplete)
				{
					weaponTest = false;
					changing = false;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					dieStateTime = 0f;
					delta = 0f;
				}
				else
				{
					changing = true;
					showChange(5f, true);
				}
				changeWeapon();
				Vector3 pos = trans.position;
				pos.y = 100f;
				trans.position = pos;
				rigid.isKinematic = true;
				IceTimer.Start(delta, 1, null, delegate
				{
					weaponTest = false;
					changing = false;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					if (!_droped)
					{
						if (!bottleState && !oreoState && !flashState)
						{
							rigid.isKinematic = false;
							if (delta > 0.1f)
							{
								pos = changeEffect.transform.position;
							}
							else
							{
								pos = trans.position;
							}
							pos.y = 0.2f;
							trans.position = pos;
						}
						trans.eulerAngles = Vector3.zero;
						if (!rigid.isKinematic)
						{
							rigid.velocity = Vector3.zero;
							rigid.angularVelocity = Vector3.zero;
						}
					}
				}, true);
			}
			else
			{
				weaponTestTime += fixedDeltaTime;
			}
		}
	}

	/// <summary>
	/// Reacts to a hit. A hit during a flash only restarts the 3 s timer. A revive skips the
	/// damage. Otherwise a shield absorbs the hit, or a negative lossLife reduces life. With life
	/// left the car blinks and the speed halves.
	/// </summary>
	public void flashCar(int lossLife, bool isRevive = false)
	{
		if (dying || showComplete)
		{
			return;
		}
		flashStateTime = 0f;
		if (flashState)
		{
			GameUI.instance.resetProgress();
			return;
		}
		flashState = true;
		// The velocity is cleared before the switch to kinematic, since it can only be set on a
		// non-kinematic body.
		if (!rigid.isKinematic)
		{
			rigid.velocity = Vector3.zero;
			rigid.angularVelocity = Vector3.zero;
		}
		rigid.isKinematic = true;
		if (isRevive)
		{
			reviving = true;
			GameUI.instance.resetProgress();
			return;
		}
		if (shieldState)
		{
			SoundManager.PlaySound((int)Global.GAME_SOUND.ShieldBreak);
			useShield(false);
			GameUI.instance.startShieldTip();
		}
		else if (lossLife < 0)
		{
			// The car index or the second skill id 4 caps any loss at one life.
			if (LocalDB.curCarIdx == 4 || secondSkillId == 4)
			{
				lossLife = -1;
			}
			GameUI.instance.updateLife(lossLife, true, false);
		}
		if (GameUI.life > 0)
		{
			flashInterval = 0f;
			trans.eulerAngles = Vector3.zero;
			GameUI.instance.resetProgress();
		}
		else
		{
			// With no life left there is no blink. The speed is still saved and halved below.
			flashState = false;
			flashInterval = -10000f;
		}
		// For example, at speed 40, lastSpeed becomes 40 and moveSpeed 20. updateState then eases
		// it back.
		if (lastSpeed < 0f && moveSpeed > 0f)
		{
			lastSpeed = moveSpeed;
		}
		moveSpeed *= 0.5f;
	}

	/// <summary>
	/// Shrinks the car, except while a prop form is active. A repeat pickup only restarts the
	/// timer. The callback restores physics unless another state holds it, and lands the car at
	/// half scale at the effect's x and z, with y 0.
	/// </summary>
	public void changeSmall()
	{
		if (!dying)
		{
			if (bottleState || oreoState)
			{
				return;
			}
			smallStateTime = 0f;
			GameUI.instance.resetProgress();
			if (!smallState)
			{
				changing = true;
				smallState = true;
				showChange(5f, true);
				Vector3 pos = trans.position;
				pos.y = 100f;
				trans.position = pos;
				rigid.isKinematic = true;
				IceTimer.Start(0.3f, 1, null, delegate
				{
					changing = false;
					if (!bottleState && !oreoState && !flashState)
					{
						rigid.isKinematic = false;
					}
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					smallStateTime = 0f;
					if (!rigid.isKinematic)
					{
						rigid.velocity = Vector3.zero;
						rigid.angularVelocity = Vector3.zero;
					}
					trans.localScale = smallStateScale;
					trans.eulerAngles = Vector3.zero;
					pos = changeEffect.transform.position;
					pos.y = 0f;
					trans.position = pos;
				}, true);
			}
		}
	}

	public void changeBottle()
	{
		if (!dying)
		{
			bottleStateTime = 0f;
			GameUI.instance.resetProgress();
			// A bottle cancels both the flash and the small state. An active oreoState prop is
			// destroyed first, so trans points at the car again before it is lifted.
			flashState = false;
			if (!bottleState)
			{
				changing = true;
				bottleState = true;
				showChange(5f, true);
				smallState = false;
				Vector3 pos = trans.position;
				if (oreoState)
				{
					oreoState = false;
					oreoBody = null;
					Transform oldTrans = trans;
					trans = transform;
					UnityEngine.Object.Destroy(oldTrans.gameObject);
				}
				pos.y = 100f;
				trans.position = pos;
				rigid.isKinematic = true;
				IceTimer.Start(0.3f, 1, null, delegate
				{
					changing = false;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					bottleStateTime = 0f;
					// The prop is named Car and set to the Player layer. trans then points at it,
					// so movement and the camera follow the prop while the real car waits
					// kinematic at y 100.
					Transform bottle = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Props/Bottle"))).transform;
					bottle.name = "Car";
					bottle.gameObject.layer = LayerMask.NameToLayer("Player");
					bottle.eulerAngles = Vector3.zero;
					pos = changeEffect.transform.position;
					pos.y = 6f;
					bottle.position = pos;
					trans = bottle;
				}, true);
			}
		}
	}

	public void changeOreo()
	{
		if (!dying)
		{
			oreoStateTime = 0f;
			GameUI.instance.resetProgress();
			if (!oreoState)
			{
				changing = true;
				oreoState = true;
				showChange(5f, true);
				smallState = false;
				Vector3 pos = trans.position;
				if (bottleState)
				{
					bottleState = false;
					Transform oldTrans = trans;
					trans = transform;
					UnityEngine.Object.Destroy(oldTrans.gameObject);
				}
				pos.y = 100f;
				trans.position = pos;
				rigid.isKinematic = true;
				IceTimer.Start(0.3f, 1, null, delegate
				{
					changing = false;
					if (CommonUtil.GetActive(changeEffect))
					{
						CommonUtil.SetActiveRecursively(changeEffect, false);
					}
					oreoStateTime = 0f;
					// Same pattern as the bottle, with the prop's Item component removed and Body
					// kept for the roll. It is turned 180 in yaw and placed at y 5.
					Transform oreo = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Props/Oreo"))).transform;
					Item item = oreo.GetComponent<Item>();
					if (item != null)
					{
						UnityEngine.Object.Destroy(item);
					}
					oreoBody = oreo.Find("Body");
					oreo.name = "Car";
					oreo.gameObject.layer = LayerMask.NameToLayer("Player");
					pos = Vector3.zero;
					pos.y = 180f;
					oreo.localEulerAngles = pos;
					pos = changeEffect.transform.position;
					pos.y = 5f;
					oreo.position = pos;
					trans = oreo;
				}, true);
			}
		}
	}

	/// <summary>
	/// The effect is loaded once and reused. Each call places it at the car's x and z at height
	/// posY.
	/// </summary>
	private void showChange(float posY, bool show)
	{
		if (changeEffect == null)
		{
			changeEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Effect/Variant"));
		}
		Vector3 position = trans.position;
		position.y = posY;
		changeEffect.transform.position = position;
		if (show)
		{
			CommonUtil.SetActiveRecursively(changeEffect, true);
		}
	}

	public void resetRigid()
	{
		int resetAngle = -1;
		// Only plain scenes get the yaw and spin reset. Circle and spiral scenes keep their curve
		// rotation.
		if (curScene != null && !curScene.isCircle && !curScene.isSpiral)
		{
			resetAngle = 1;
		}
		if (resetAngle > 0)
		{
			Vector3 eulerAngles = trans.eulerAngles;
			eulerAngles.y = 0f;
			trans.eulerAngles = eulerAngles;
		}
		if (!rigid.isKinematic)
		{
			// A small velocity along the current gravity direction starts the body settling toward
			// the surface.
			if (Physics.gravity.y > 0f)
			{
				rigid.velocity = Vector3.up * 0.2f;
			}
			else
			{
				rigid.velocity = Vector3.down * 0.2f;
			}
			if (resetAngle > 0)
			{
				rigid.angularVelocity = Vector3.zero;
			}
		}
	}

	public void eatBanana()
	{
		// Ignored in prop forms and when the car index or the second skill id is 3.
		if (!bottleState && !oreoState && LocalDB.curCarIdx != 3 && secondSkillId != 3)
		{
			contraryOpState = true;
			bananaStateTime = 0f;
			contraryOpTime = 0f;
			CommonUtil.SetActiveSelf(dizzyStar.gameObject, true);
			GameUI.instance.resetProgress();
			// The spin direction is drawn only when no spin is running. A repeat pickup restarts
			// both timers and keeps the direction.
			if (!bananaState)
			{
				trans.eulerAngles = Vector3.zero;
				if (UnityEngine.Random.Range(0f, 1f) >= 0.5f)
				{
					bananaAngleDis.y = 8f;
				}
				else
				{
					bananaAngleDis.y = -8f;
				}
			}
			bananaState = true;
		}
	}

	public void eatMagnet()
	{
		useMagnet();
		GameUI.instance.useMagnet();
	}

	public static bool paused
	{
		get
		{
			return _paused;
		}
		set
		{
			// Unpausing restores the kinematic flag saved at the first pause.
			if (!value)
			{
				SoundManager.ResumeMusic();
				instance.rigid.isKinematic = pauseRigidKinematic;
			}
			else
			{
				if (!_paused)
				{
					SoundManager.pauseMusic(0);
					pauseRigidKinematic = instance.rigid.isKinematic;
				}
				instance.rigid.isKinematic = true;
			}
			_paused = value;
		}
	}

	/// <summary>
	/// Write-only. true ends all timed forms, lets the car fall with normal gravity and removes any
	/// upward velocity. The first true also shakes the camera and calls readyDie. false only clears
	/// the flag.
	/// </summary>
	public bool droped
	{
		set
		{
			if (value)
			{
				bottleStateTime = 10000f;
				oreoStateTime = 10000f;
				smallStateTime = 10000f;
				flashStateTime = 10000f;
				rigid.isKinematic = false;
				if (rigid.velocity.y > 0f)
				{
					rigid.velocity = Vector3.down * 0.1f;
				}
				resetGravity(false);
				if (!_droped)
				{
					Go.killAllTweensWithTarget(camTrans);
					Go.to(camTrans, 0.3f, new GoTweenConfig().shake(new Vector3(1f, 1f, 1f), GoShakeType.Position, 1, true));
					readyDie();
				}
			}
			_droped = value;
		}
	}

	/// <summary>
	/// Plays the shot sound, takes a pooled bullet or makes a new one, then fires it from the
	/// weapon's position with the car's rotation.
	/// </summary>
	private void shoot()
	{
		SoundManager.PlaySound(shootSound);
		Bullet bullet = null;
		int count = 0;
		int testPool = -1;
		// Only a weapon test with index 1 or 2 uses the test pools. Otherwise bulletPool is used.
		// Pools are taken from the end.
		if (weaponTest && weaponTestIndex > 0)
		{
			testPool = 1;
			count = ((weaponTestIndex == 1) ? bulletTest1Pool.Count : bulletTest2Pool.Count);
		}
		else
		{
			count = bulletPool.Count;
		}
		if (count > 0)
		{
			if (testPool > 0)
			{
				if (weaponTestIndex == 1)
				{
					bullet = bulletTest1Pool[count - 1];
					bulletTest1Pool.RemoveAt(count - 1);
				}
				else
				{
					bullet = bulletTest2Pool[count - 1];
					bulletTest2Pool.RemoveAt(count - 1);
				}
			}
			else
			{
				bullet = bulletPool[count - 1];
				bulletPool.RemoveAt(count - 1);
			}
		}
		else
		{
			// An empty pool creates a bullet from the prefab at weaponTestIndex. recycleBullet
			// returns it to a pool later.
			bullet = ((Transform)UnityEngine.Object.Instantiate(Bullets[weaponTestIndex])).GetComponent<Bullet>();
		}
		if (bullet != null)
		{
			bullet.reset(trans.eulerAngles, weapon.position, weaponTestIndex);
		}
		// Any recoil still running is stopped and the weapon snapped to its slot, so rapid shots
		// do not leave it drifting backwards.
		Go.killAllTweensWithTarget(weapon);
		Vector3 originPos = Vector3.zero;
		originPos = weaponOriginPos[weaponTestIndex];
		weapon.localPosition = originPos;
		Vector3 position = originPos;
		position.z -= weaponShakeDis;
		weapon.localPositionTo(0.1f, position, false).setOnCompleteHandler(delegate
		{
			weapon.localPositionTo(0.1f, originPos, false);
		});
	}

	/// <summary>
	/// Routes by bullet.id, 0, 1 and anything else, to the three pools. The Contains check keeps a
	/// bullet from being pooled twice.
	/// </summary>
	public void recycleBullet(Bullet bullet)
	{
		if (bullet.id == 0)
		{
			if (!bulletPool.Contains(bullet))
			{
				CommonUtil.SetActiveRecursively(bullet.gameObject, false);
				bulletPool.Add(bullet);
			}
		}
		else if (bullet.id == 1)
		{
			if (!bulletTest1Pool.Contains(bullet))
			{
				CommonUtil.SetActiveRecursively(bullet.gameObject, false);
				bulletTest1Pool.Add(bullet);
			}
		}
		else if (!bulletTest2Pool.Contains(bullet))
		{
			CommonUtil.SetActiveRecursively(bullet.gameObject, false);
			bulletTest2Pool.Add(bullet);
		}
	}

	public void useMagnet()
	{
		magnetState = true;
		CommonUtil.SetActiveRecursively(magnetModel.gameObject, true);
	}

	public void useShield(bool use)
	{
		shieldState = use;
		GameUI.instance.updateShield(use);
		if (use)
		{
			Go.killAllTweensWithTarget(shieldModel);
			shieldModel.localScale = shieldOriginScale;
			CommonUtil.SetActiveRecursively(shieldModel.gameObject, true);
		}
		else
		{
			// Turning the shield off grows it to 11 times its size over 0.5 s. It is then hidden
			// only if no new shield came on meanwhile, and its scale is reset either way.
			shieldModel.scaleTo(0.5f, shieldOriginScale * 11f, false).setOnCompleteHandler(delegate
			{
				if (!shieldState)
				{
					CommonUtil.SetActiveRecursively(shieldModel.gameObject, false);
				}
				shieldModel.localScale = shieldOriginScale;
			});
		}
	}

	public Scene getCurScene()
	{
		return curScene;
	}

	/// <summary>
	/// Rebuilds the exploded car in place, at lane centre, moved forward by half of HalfLength. For
	/// example, a HalfLength of 40 gives +20, capped at the start of the end scene.
	/// </summary>
	public void readyRevive()
	{
		rigid.isKinematic = true;
		Transform part = null;
		Vector3 position = trans.position;
		position.x = 0f;
		position.y = 0.2f;
		for (int i = carBodys.Length - 1; i >= 0; i--)
		{
			part = carBodys[i];
			part.localPosition = partOriginPos[i];
			part.localEulerAngles = partOriginAngle[i];
		}
		position.z += curScene.HalfLength * 0.5f;
		if (position.z > endZ - endHalfLen)
		{
			position.z = endZ - endHalfLen;
		}
		trans.position = position;
		trans.eulerAngles = Vector3.zero;
	}

	/// <summary>
	/// Can only turn shooting on. false is ignored.
	/// </summary>
	public void updateCanShoot(bool value)
	{
		if (value)
		{
			canShoot = true;
		}
	}

	/// <summary>
	/// Plays the change effect for a weapon swap, with the same lift, kinematic hold and landing as
	/// changeSmall. Prop forms and dying skip it.
	/// </summary>
	public void showChangeWeapon()
	{
		if (!dying && !bottleState && !oreoState)
		{
			changing = true;
			weaponTestTime = 0f;
			showChange(5f, true);
			Vector3 pos = trans.position;
			pos.y = 100f;
			trans.position = pos;
			rigid.isKinematic = true;
			IceTimer.Start(0.3f, 1, null, delegate
			{
				changing = false;
				if (!bottleState && !oreoState && !flashState)
				{
					rigid.isKinematic = false;
				}
				if (CommonUtil.GetActive(changeEffect))
				{
					CommonUtil.SetActiveRecursively(changeEffect, false);
				}
				weaponTestTime = 0f;
				if (!rigid.isKinematic)
				{
					rigid.velocity = Vector3.zero;
					rigid.angularVelocity = Vector3.zero;
				}
				trans.eulerAngles = Vector3.zero;
				pos = changeEffect.transform.position;
				pos.y = 0f;
				trans.position = pos;
			}, true);
		}
	}

	/// <summary>
	/// An index of 0 or more starts a test weapon, capped at 2. -1 returns to LocalDB.curWeaponIdx.
	/// Bullet.resetDamage receives the index before the cap is applied.
	/// </summary>
	public void changeWeapon(int weaponIndex = -1)
	{
		Bullet.resetDamage(weaponIndex);
		if (weaponIndex >= 0)
		{
			weaponTest = true;
			if (weaponIndex >= 3)
			{
				weaponIndex = 2;
			}
			showChangeWeapon();
		}
		else
		{
			weaponTest = false;
			weaponIndex = LocalDB.curWeaponIdx;
		}
		if (weaponIndex == 0)
		{
			shootSound = 2;
		}
		else if (weaponIndex == 1)
		{
			shootSound = 3;
		}
		else
		{
			shootSound = 4;
		}
		shootInterval = Global.SHOOT_INTERVAL[weaponIndex];
		weaponTestIndex = weaponIndex;
		// The model is swapped only when trans has a Weapon child. While a prop stands in for the
		// car, only the sound, interval and index change.
		if (!(trans.Find("Weapon") == null))
		{
			CommonUtil.SetActiveRecursively(weapon.gameObject, false);
			weapon = weapon.parent.Find("Weapon" + weaponIndex);
			CommonUtil.SetActiveRecursively(weapon.gameObject, true);
		}
	}
}
