/*
 * Moves the object between its scene position and a spot 10 units along negative world x, easing
 * toward destPos every frame. The Fly methods restart that easing toward one end, SetOuterPos
 * jumps there at once, and GetInstance finds and caches the scene's single instance.
 */
using UnityEngine;

public class MoveDemoCar : MonoBehaviour {
	
	private static MoveDemoCar instance = null; 
	public Vector3 originalPos = new Vector3();
	public Vector3 currentPos = new Vector3();
	public Vector3 destPos = new Vector3();
	public Vector3 outerPos = new Vector3();
	
	private float flyTime;
	private float flySpeed = 0.4f;
	
	
	public virtual void Start() {
		// Save the starting position
		originalPos = transform.position;
		currentPos = destPos = outerPos = originalPos + new Vector3(-10, 0, 0);
		
	}

	public virtual void Update() {
		// The lerp factor grows with time since the last fly call, so movement speeds up. At 0.4,
		// it reaches 1 and lands on destPos after 2.5 seconds.
		transform.position = Vector3.Lerp (transform.position, destPos, flyTime * flySpeed);
		flyTime += Time.deltaTime;
	}
	
	public virtual void SetOuterPos() {
		
		destPos = transform.position = outerPos;
		flyTime = 0;
		
	}

	public virtual void FlyShowPos() {
		
		flyTime = 0;
		destPos = originalPos;
		flySpeed = 0.4f;
		
	}
	
	public virtual void FlyOuterPos() {
		
		flyTime = 0;
		destPos = outerPos;
		flySpeed = 0.6f;
		
	}
	
	public static MoveDemoCar GetInstance(){
		
		if(null == instance) {
		    instance = (MoveDemoCar)FindObjectOfType(typeof(MoveDemoCar));
		

		  	if(null == instance) {
		     	Debug.Log ("Could not locate a MoveDemoCar object. You have to have exactly one instance in the scene.");
		  	}
		}
		
		return instance;
		
	}
	
	public virtual void OnApplicationQuit() {
		
		instance = null;
		
	}
	
	public virtual void Main() {
	}

}
