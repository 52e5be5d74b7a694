/*
 * Drives an endlessly scrolling road scene with a car weaving across it. Each fixed step,
 * FixedUpdate moves the mover forward and recycles the rearmost scene segment and ornament to the
 * front. It starts a new random turn whenever the previous one has finished, and spins the wheels.
 * Awake needs a non-empty scenes list whose first element has a Body child with a MeshRenderer.
 */
using UnityEngine;
using System.Collections.Generic;
using NorvaDex.Utils;

public class SceneRun : MonoBehaviour {
    private bool isTweening;
    private float deltaZ;
    private float length;
    private Vector3 rotate = Vector3.zero;

    public Transform move;
    public Transform car;
    public Vector2 car_move_x_range;
    public List<Transform> scenes;
    public List<Transform> ornaments;
    public Transform[] wheels;

    public float speed = 50;

	void Awake () 
    {
        Transform trans = scenes[0];
        // Recycling is triggered once the front segment comes within this distance of the mover:
        // the starting gap plus 40 units.
        deltaZ = Mathf.Abs(trans.position.z - move.position.z) + 40;
        // Segment length, taken as the body mesh's z size minus 1, so neighbouring segments
        // overlap by one unit.
        length = trans.Find("Body").GetComponent<MeshRenderer>().bounds.size.z - 1;

        Show();
	}

    void FixedUpdate()
    {
        // At the default speed of 50 and a 0.02 s fixed step, the mover advances 1 unit per step.
        move.Translate(Vector3.forward * Time.fixedDeltaTime * speed);

        // Both lists act as queues ordered by z: index 0 is the rearmost piece and the last
        // element is the front.
        Transform head = scenes[scenes.Count - 1];
        if (Mathf.Abs(head.position.z - move.position.z) < deltaZ)
        {
            Transform tail = scenes[0];
            Vector3 pos = tail.position;
            pos.z = head.position.z + length;
            tail.position = pos;

            scenes.RemoveAt(0);
            scenes.Add(tail);

            // Ornaments are recycled together with the scenes and use the same segment length, so
            // each stays aligned with its segment.
            tail = ornaments[0];
            head = ornaments[ornaments.Count - 1];
            pos = tail.position;
            pos.z = head.position.z + length;
            tail.position = pos;

            ornaments.RemoveAt(0);
            ornaments.Add(tail);

        }

        // A new turn starts only after the previous move and straighten tweens have both finished.
        if (!isTweening)
        {
            startTurn();
        }

        Transform wheel = null;
        for (int i = wheels.Length - 1; i >= 0; i--)
        {
            wheel = wheels[i];
            wheel.RotateAround(wheel.up * -1, speed * Time.fixedDeltaTime);
        }
	}
    
    private void startTurn()
    {
        isTweening = true;
        Vector3 vec = car.localPosition;
        // Example: with a range of (-2, 2), the car at -2 and a pick of 2, dis is -4 and ratio is
        // 1, so the car yaws +10 degrees, the turn tween takes 1 s and the move takes 3 s.
        float x = Random.Range(car_move_x_range.x, car_move_x_range.y);
        float dis = (vec.x - x);
        float units = Mathf.Abs(dis);
        float ratio = units / Mathf.Abs(car_move_x_range.y - car_move_x_range.x);
        vec.x = x;
        float duration = Mathf.Lerp(0.3f, 1, ratio);
        rotate.y = dis < 0 ? 10 : -10;
        
        Go.to(car, duration, new GoTweenConfig().localRotation(Quaternion.Euler(rotate)));
        // Once the move ends, the car straightens over 0.3 s and only then clears isTweening.
        car.localPositionTo(Mathf.Lerp(0.5f, 3, ratio), vec).setOnCompleteHandler(delegate(AbstractGoTween c)
        {
            rotate.y = 0;
            Go.to(car, 0.3f, new GoTweenConfig().localRotation(Quaternion.Euler(rotate)).onComplete(delegate(AbstractGoTween d)
            {
                isTweening = false;
            }));
        });
    }

    public void Hide()
    {
        CommonUtil.SetActiveRecursively(gameObject, false);
        CommonUtil.SetActiveRecursively(move.gameObject, false);
    }

    public void Show()
    {
        CommonUtil.SetActiveRecursively(gameObject, true);
        CommonUtil.SetActiveRecursively(move.gameObject, true);
        CommonUtil.SetActiveSelf(car.Find("EatEffect").gameObject, false);
        enabled = true;
    }

    public void stopRun()
    {
        // Stops FixedUpdate, which freezes the scrolling, turning and wheel spin until Show
        // enables the component again.
        enabled = false;
    }
}
