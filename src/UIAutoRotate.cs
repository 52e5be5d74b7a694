/*
 * Turns its object about z each fixed step, either spinning by rotateDis or swinging around its
 * starting angle.
 */
using UnityEngine;

public class UIAutoRotate : MonoBehaviour
{
	public float rotateDis = 0.01f;
	public float max = 0;
	public float min = 0;
	public bool rotateCircle;

	private Transform trans;

	private float dis;

	private float originZ;

	private void FixedUpdate()
	{
		if (trans == null)
		{
			trans = transform;

			dis = rotateDis;

			originZ = trans.eulerAngles.z;
		}

		Vector3 euler = trans.eulerAngles;

		if (rotateCircle)
		{
			euler.z += rotateDis;
		}
		else
		{
			// DeltaAngle gives start minus current, so a min of -10 and a max of 10 swing it about
			// 10 degrees each way.
			float deltaAngle = Mathf.DeltaAngle(euler.z, originZ);
			if (deltaAngle > max)
			{
				dis = rotateDis;
			}
			else if (deltaAngle < min)
			{
				dis = -rotateDis;
			}

			euler.z += dis;
		}

		trans.eulerAngles = euler;
	}
}
