/*
 * Follows a target after each frame's updates, easing the camera toward a point fixed in the
 * target's local frame and aiming it at the target. While Action Camera is held, it uses an
 * alternate offset instead: 7 units along the target's forward axis, 0.5 up, and a random side
 * offset that is re-rolled on each button release.
 */
using UnityEngine;

public class ChaseCamera : MonoBehaviour {
	
	public Transform target;	
	public Vector3 targetPoint;
	public Car targetCar;
	
	public Vector3 offsetPosition;
	private Vector3 offsetPositionReverse;
	public float smoothMove = 1.0f;
	
	public float smoothRotate = 1.0f;
	
	private float reverseXoffset = 4.0f;
	
	public virtual void Start() {
		
		offsetPositionReverse = offsetPosition;
		offsetPositionReverse.z = 7;
		offsetPositionReverse.y = 0.5f;
		offsetPositionReverse.x = Random.Range (-reverseXoffset, reverseXoffset);
		
	}

	public virtual void LateUpdate() {
		
		if(!target) {
			return;
		}
		
		if(Input.GetButtonUp ("Action Camera")) {
			
			offsetPositionReverse.x = Random.Range (-reverseXoffset, reverseXoffset);
		}
		
		if(Input.GetButton ("Action Camera")) {
		
			// TransformDirection rotates the offset with the target, so the camera point swings
			// around as the target turns.
			targetPoint = target.position + target.TransformDirection(offsetPositionReverse);
			
		} else {
			targetPoint = target.position + target.TransformDirection(offsetPosition);
		}
		
		
		// 将它自己的世界坐标的位置修改为目标世界坐标的lerp插补的值
		transform.position = Vector3.Lerp (transform.position, targetPoint, Time.deltaTime * smoothMove);
		transform.LookAt (target);
		
	}
	
	public virtual void Main() {
	}

}
