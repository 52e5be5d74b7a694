/*
 * Runs once, in the editor too, to prepare the Body child of a scene segment. It turns shadows
 * off, stores half the z size of the mesh bounds in HalfLength, and optionally shifts the body
 * back by that amount. It also adds a MeshCollider if absent and removes any Animation.
 */
using UnityEngine;


[ExecuteInEditMode]
public class Scene : MonoBehaviour
{
	private Transform trans;
	public float boundWidth;
	public bool isCircle;
	public bool isSpiral;
	public Transform fistCube;
	public Transform lastCube;

	public bool isEnd;
	public bool isStart;
	public bool hasSlope;

	[HideInInspector]
	public float HalfLength;

	public float speedScale = 1.0f;

	public bool resetCenter = true;

	private void Update()
	{
		this.enabled = false;

		trans = transform;
		Transform body = trans.Find("Body");
		MeshRenderer mr = body.GetComponent<MeshRenderer>();
		if (mr == null) {
			Debug.LogError("No MeshRender!!!");
			return;
		}
		
		mr.castShadows = false;
		mr.receiveShadows = false;

		// 计算场景的XYZ坐标
		Vector3 bSize = mr.bounds.size;
		
		// 设置场景长度
		HalfLength = bSize.z * 0.5f;
		
		if(resetCenter){
			// A body 40 units long along z ends up at z = -20.
			body.localPosition = new Vector3(0, 0, -HalfLength); // 1 is 1/2 from center
		}
		
		if (body.GetComponent<MeshCollider>() == null) {
			body.gameObject.AddComponent<MeshCollider>();
		}

		Animation ani = body.GetComponent<Animation>();
		if (ani != null) {
			DestroyImmediate(ani);
		}
	}
}
