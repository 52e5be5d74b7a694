/*
 * On its first Update, also in edit mode, disables itself and moves every child to local z equal
 * to minus half the depth of Object002 or Object015.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Ornament : MonoBehaviour {

	void Update () {
		this.enabled=false;
		Transform currt=this.transform;
		Transform temp=currt.Find("Object002");
		if(temp==null)
			temp=currt.Find("Object015");
		MeshRenderer mRend = temp.GetComponent<MeshRenderer>();//获取脱模部分的模型的渲染器
		float ZSize=mRend.bounds.size.z*0.5f;//获取Renderer的长度，然后所有子物体减去它的长度，
		for(int i=currt.childCount-1;i>=0;i--){
			currt.GetChild(i).localPosition=new Vector3(0,0,-ZSize);
		}
	}
}
