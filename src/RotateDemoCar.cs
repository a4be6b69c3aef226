/*
 * Spins the object about its local up axis at 20 degrees per second.
 */
using UnityEngine;

public class RotateDemoCar : MonoBehaviour {
	
	public virtual void Update() {
		
		transform.Rotate(UnityEngine.Vector3.up * Time.deltaTime * 20f);
		
	}
	
	public virtual void Main() {
	}

}
