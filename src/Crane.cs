/*
 * Turns the object about its local up axis at a random speed, re-picked after random waits of 1 to
 * 13 seconds.
 */
using UnityEngine;

public class Crane : MonoBehaviour {
	
	private float nextChangeTime;
	private float angularSpeed;
	private float angularRange = 13f;
	
	
	public virtual void Start() {
		
		SetAngularSpeed();
		SetNextTime();
		
	}

	public virtual void Update() {
		
		if(Time.time > nextChangeTime) {
			SetAngularSpeed();
			SetNextTime();
		}
		
		transform.Rotate(UnityEngine.Vector3.up * Time.deltaTime * angularSpeed);
		
	}
	
	public virtual void SetAngularSpeed() {
		
		angularSpeed = Random.Range (-angularRange, angularRange);
		
		// Speeds below 4 degrees a second become zero, so the crane sometimes stops instead of
		// creeping.
		if(Mathf.Abs (angularSpeed) < 4f)
			angularSpeed = 0;
		
	}
	
	public virtual void SetNextTime() {
		
		nextChangeTime = Time.time + Random.Range(1.0f,13.0f); 
		
	}
	
	public virtual void Main() {
	}

}
