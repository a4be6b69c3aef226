/*
 * Keeps one arrow that marks the player's next checkpoint. It starts hidden at y -300, and
 * SetPosition lifts it 2.6 units above the given point with the given rotation. GetInstance finds
 * the scene's arrow on first use and caches it.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CheckpointArrow : MonoBehaviour {
	private static CheckpointArrow instance;
	
	private Transform myTransform;

	public virtual void Start (){
		transform.position = new Vector3(0, -300, 0);
	    myTransform = transform;
	}

	/// <summary>
	/// Uses the transform cached in Start, so it only works after Start has run.
	/// </summary>
	public virtual void SetPosition(Vector3 pos, Quaternion rot){
		myTransform.position = pos + new Vector3(0, 2.6f, 0);
		myTransform.rotation = rot;
	}
           
	public static CheckpointArrow GetInstance() {
		if(null == instance){
			instance = FindObjectOfType(typeof(CheckpointArrow)) as CheckpointArrow;
			if (null == instance) Debug.Log("Could not locate a CheckpointArrow object. You have to have exactly one instance in the scene.");
		}
		return instance;
	}
	
	public virtual void OnApplicationQuit() {
		instance = null;
	}

	public virtual void Main() {
	}
}
