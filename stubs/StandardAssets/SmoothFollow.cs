// Stands in for the Unity standard-asset script SmoothFollow, written for this headless build.
using UnityEngine;

public class SmoothFollow : MonoBehaviour {
	public Transform target;
	public float distance = 10;
	public float height = 5;
	public float heightDamping = 2;
	public float rotationDamping = 3;

	// Behind the target along its yaw and above it, both eased, then looking at it.
	public void LateUpdate() {
		if (!target) return;
		float yaw = Mathf.LerpAngle(transform.eulerAngles.y, target.eulerAngles.y, rotationDamping * Time.deltaTime);
		float y = Mathf.Lerp(transform.position.y, target.position.y + height, heightDamping * Time.deltaTime);
		Vector3 pos = target.position - Quaternion.Euler(0, yaw, 0) * Vector3.forward * distance;
		pos.y = y;
		transform.position = pos;
		transform.LookAt(target);
	}
}
