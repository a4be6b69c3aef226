using UnityEngine;

[System.Serializable]
public class Wheel : MonoBehaviour {
	public Car car;
	public float sidewaysFriction;
	public float wheelRadius;
	public float suspensionDamp;
	public float suspensionForce;
	public float speed;
	public bool brake;
	public bool driven;
	public bool isGrounded;
	public RaycastHit hit;
	public int hitLayer;
	public float forwardSlip;
	public float sideSlip;
	public int lastSkidMark = -1;
	private float grip = 1.2f;
	private float lastCompression;

	// A ray-cast wheel: the ray runs down from the wheel's mount over the suspension travel plus the
	// radius (both wheelRadius long); the car's own colliders and triggers are not hit.
	public virtual void FixedUpdate (){
		Rigidbody body = car.rigidbody;
		float length = wheelRadius * 2;
		isGrounded = false;
		float nearest = length;
		foreach(RaycastHit h in Physics.RaycastAll(transform.position, -transform.up, length)){
			// Triggers, the car's own colliders and surfaces the wheel meets from the side are skipped.
			if(h.collider.isTrigger || h.collider.attachedRigidbody == body || Vector3.Dot(h.normal, transform.up) < 0.5f) continue;
			if(h.distance <= nearest){
				nearest = h.distance;
				hit = h;
				isGrounded = true;
			}
		}
		if(!isGrounded){
			lastCompression = 0;
			forwardSlip = sideSlip = 0;
			return;
		}
		hitLayer = hit.collider.gameObject.layer;
		Vector3 n = hit.normal;
		float compression = length - hit.distance;
		// Spring-damper load along the ground normal, never pulling.
		float load = Mathf.Max(0, suspensionForce * compression + suspensionDamp * (compression - lastCompression) / Time.fixedDeltaTime);
		lastCompression = compression;
		Vector3 forward = Vector3.ProjectOnPlane(transform.forward, n).normalized;
		Vector3 side = Vector3.Cross(n, forward);
		Vector3 v = body.GetPointVelocity(hit.point);
		float vf = Vector3.Dot(v, forward);
		float vs = Vector3.Dot(v, side);
		float share = body.mass / 4;
		float drive;
		if(brake){
			drive = -vf * share * 8;
			forwardSlip = Mathf.Abs(vf);
		}else if(driven){
			float target = Mathf.Clamp(speed, -car.maxMotorSpeed, car.maxMotorSpeed);
			drive = (target - vf) * share * 4;
			forwardSlip = Mathf.Abs(target - vf);
		}else{
			drive = -vf * share * 0.05f;
			forwardSlip = 0;
		}
		float lateral = -vs * sidewaysFriction * share;
		sideSlip = Mathf.Abs(vs);
		// Friction circle: drive and grip together are bounded by grip x load.
		float max = grip * load, total = Mathf.Sqrt(drive * drive + lateral * lateral);
		if(total > max && total > 0){
			drive *= max / total;
			lateral *= max / total;
		}
		body.AddForceAtPosition(n * load + forward * drive + side * lateral, hit.point);
	}

	public virtual void Main() {
	}
}
