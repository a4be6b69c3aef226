using UnityEngine;
using System.Collections;

[System.Serializable]
public class AI : MonoBehaviour {
	public bool aiEnabled;
	private Car car;
	private float stuckTime;
	private float lastDistance;
	private float uprightTime;
	private Vector3 lastPoint;

	public virtual void Awake (){
		car = GetComponent(typeof(Car)) as Car;
	}

	public virtual void ResetAIStuckTime (){
		stuckTime = uprightTime = Time.time;
		lastDistance = float.MaxValue;
	}

	// Hands the car to the AI. Unless keepDestination, the AI heads for the waypoint after the car's
	// last one (a finished player car has only followed checkpoints).
	public virtual IEnumerator EnableAI (bool keepDestination){
		if(!keepDestination && car.lastDestination){
			car.destination = WaypointManager.instance.GetNextWaypoint(car.lastDestination);
			Waypoint wp = car.destination.GetComponent(typeof(Waypoint)) as Waypoint;
			car.destinationPoint = car.destination.transform.TransformPoint(Vector3.right * wp.driveThroughCenter);
			car.GetspeedLimiterFromDestination();
		}
		ResetAIStuckTime();
		yield return null;
		aiEnabled = true;
	}

	public virtual void Update (){
		if(!aiEnabled) return;
		Vector3 local = transform.InverseTransformPoint(car.destinationPoint);
		float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
		// Steering input turns the wheels by about input x angle x 0.64 degrees (see Car.FixedUpdate).
		car.steeringInput = Mathf.Clamp(angle / Mathf.Max(car.steeringAngle * 0.64f, 1), -1, 1);
		float targetSpeed = car.speedLimiter * car.aiSpeedModifier * Mathf.Lerp(1, 0.4f, Mathf.Abs(angle) / 90);
		car.motorInput = Mathf.Clamp((targetSpeed - car.motorSpeed) * 0.5f, -1, 1);
		if(!car.raceStarted || rigidbody.isKinematic){
			ResetAIStuckTime();
			return;
		}
		// Progress is getting at least 1 unit closer to the destination point; 6 s without it (or
		// 3 s on the side or roof) puts the car back on its last waypoint.
		float distance = Vector3.Distance(transform.position, car.destinationPoint);
		if(car.destinationPoint != lastPoint){
			lastPoint = car.destinationPoint;
			lastDistance = distance;
			stuckTime = Time.time;
		}
		if(distance < lastDistance - 1){
			lastDistance = distance;
			stuckTime = Time.time;
		}
		if(transform.up.y > 0.3f) uprightTime = Time.time;
		if(Time.time - uprightTime > 3 || Time.time - stuckTime > 6){
			car.ResetCar();
			// Cars put back on the same waypoint are spread across its width and dropped from 1 unit.
			if(car.lastDestination) transform.position = car.lastDestination.transform.TransformPoint(new Vector3(Random.Range(-0.35f, 0.35f), 0, 0)) + Vector3.up;
			ResetAIStuckTime();
		}
	}

	public virtual void Main() {
	}
}
