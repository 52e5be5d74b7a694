using UnityEngine;

/// <summary>
/// Spins its object about its own up axis while enabled, speed in degrees per second.
/// </summary>
public class AutoRotate : MonoBehaviour
{
    public float speed = 60f;

    void Update()
    {
        Vector3 angles = transform.localEulerAngles;
        angles.y += speed * Time.deltaTime;
        transform.localEulerAngles = angles;
    }
}
