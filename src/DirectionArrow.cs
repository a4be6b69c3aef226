/*
 * Copies the parent arrow's local rotation onto this object in LateUpdate, after the frame's
 * Update calls, so both arrows point alike.
 */
using UnityEngine;

public class DirectionArrow : MonoBehaviour {

	
	private Transform myTransform;
	
	public Transform parentArrowTransform;
	
	public virtual void Start() {
		
		myTransform = gameObject.transform;

	}

	public virtual void LateUpdate() {
		
		myTransform.localRotation = parentArrowTransform.localRotation;
		
	}
	
	public virtual void Main() {
	}

}
