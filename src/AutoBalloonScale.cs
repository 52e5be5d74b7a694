/*
 * Makes an object pulse between MinScale and MaxScale. Each FixedUpdate eases localScale toward
 * the current target with SmoothDamp. The target flips once the squared length of the scale comes
 * within accuracy of the target's squared length, which Start caches.
 */
using UnityEngine;

public class AutoBalloonScale : MonoBehaviour {

    private Transform trans;
    private float MaxScaleLength;
    private float MinScaleLength;
    public Vector3 MaxScale;
    public Vector3 MinScale;
    private bool isExpend = true;
    /// <summary>
    /// Both directions share this velocity and it is never reset, so momentum carries over at each
    /// switch.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    public float smoothTime = 0.2f;
    public float accuracy = 0.001f;
    public bool auto = true;

	// Use this for initialization
	void Start () {
        trans = transform;
        MaxScaleLength = Vector3.SqrMagnitude (MaxScale);
        MinScaleLength = Vector3.SqrMagnitude (MinScale);
	}
	
	void FixedUpdate () {
        if (auto) {
            if (isExpend) {
                trans.localScale = Vector3.SmoothDamp (trans.localScale, MaxScale, ref velocity, smoothTime);
                // Example: MaxScale (2,2,2) has squared length 12, so with the default accuracy
                // growth stops once the squared scale reaches 11.999.
                if (Vector3.SqrMagnitude (trans.localScale) - MaxScaleLength >= -accuracy) {
                    isExpend = false;
                }
            } else {
                trans.localScale = Vector3.SmoothDamp (trans.localScale, MinScale, ref velocity, smoothTime);
                if (Vector3.SqrMagnitude (trans.localScale) - MinScaleLength <= accuracy) {
                    isExpend = true;
                }
            }
        }
	}
}
