/*
 * Debug GUI with Left and Right buttons that move the object named Global.CAR_NAME sideways while
 * held.
 */
using UnityEngine;

public class KeyTest : MonoBehaviour {

    private PlayerCar car;

    private void Start () {
        GameObject carObj = GameObject.Find (Global.CAR_NAME);
        if (carObj != null) {
            car = carObj.GetComponent<PlayerCar> ();
        }
    }
	
	private void OnGUI () {
        // RepeatButton returns true on every OnGUI call while held, and OnGUI can run several
        // times per frame, so the 0.2 step applies per call, not per second.
        if (GUI.RepeatButton (new Rect (0, 250, 100, 50), "Left")) {
            if (car != null) {
                car.transform.position += new Vector3 (-0.2f, 0, 0);
            } else {
                // Searches for the car again, as Start does, in case it did not exist yet then.
                Start ();
            }
        }

        if (GUI.RepeatButton (new Rect (110, 250, 100, 50), "Right")) {
            if (car != null) {
                car.transform.position += new Vector3 (0.2f, 0, 0);
            } else {
                Start ();
            }
        }
	}
}
