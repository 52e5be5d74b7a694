/*
 * When enabled, in the editor or at runtime, it runs once: it disables itself, then removes the
 * MeshFilter and MeshRenderer from each direct child.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CubeTest : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        enabled = false;
        Transform parent = transform;
        MeshFilter mf = null;
        MeshRenderer mr = null;
		
		Transform t = null;
		for (int i = parent.childCount - 1; i >= 0; --i) {
			t = parent.GetChild (i);
			if (t != null) {
				mf = t.GetComponent<MeshFilter>();
				if (mf != null) {
					// DestroyImmediate is used because deferred Destroy is not allowed in edit
					// mode.
					DestroyImmediate (mf);
				}
				mr = t.GetComponent<MeshRenderer>();
				if (mr != null) {
					DestroyImmediate (mr);
				}
			}
		}
	}
}
