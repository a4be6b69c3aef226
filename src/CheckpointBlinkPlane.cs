/*
 * Places a blinking plane over a checkpoint and hides it again. SetCheckpoint copies the
 * checkpoint's pose, applies the given scale and starts the blink. Hide stops the blink, disables
 * the renderer and moves the plane away. Start and UnsetCar both call Hide. GetInstance caches the
 * scene's one plane until quit.
 */
using UnityEngine;

[System.Serializable]
public class CheckpointBlinkPlane : MonoBehaviour {

	private static CheckpointBlinkPlane instance;

	// Blinks per second while a checkpoint is set.
	public float blinkSpeed = 2;

	private Car car;
	private Transform carTransform;
	private bool blinking;

	public virtual void Start() {
		Hide();
	}

	public virtual void Update() {
		if (!blinking) return;
		Color c = renderer.material.color;
		// The alpha follows a sine wave between 0 and 1. A blinkSpeed of 2 gives two full cycles
		// per second, and at Time.time 0 the alpha is 0.5.
		c.a = 0.5f + 0.5f * Mathf.Sin(Time.time * blinkSpeed * 2 * Mathf.PI);
		renderer.material.color = c;
	}

	public virtual void SetCheckpoint(Transform checkpoint, Vector3 scale) {
		transform.position = checkpoint.position;
		transform.rotation = checkpoint.rotation;
		transform.localScale = scale;
		renderer.enabled = true;
		// Blinking is switched on only after the plane is placed, so it never pulses at its hidden
		// position.
		blinking = true;
	}

	public virtual void SetCar(Car c, Transform t) {
		car = c;
		carTransform = t;
	}

	public virtual void UnsetCar() {
		car = null;
		carTransform = null;
		Hide();
	}

	// Parked far below the track like CheckpointArrow.
	private void Hide() {
		blinking = false;
		transform.position = new Vector3(0, -300, 0);
		renderer.enabled = false;
	}

	public static CheckpointBlinkPlane GetInstance() {
		if (null == instance) {
			// The first lookup searches the scene and later calls reuse the cached object. If no
			// plane is found, null is returned after the log message.
			instance = FindObjectOfType(typeof(CheckpointBlinkPlane)) as CheckpointBlinkPlane;
			if (null == instance) Debug.Log("Could not locate a CheckpointBlinkPlane object. You have to have exactly one instance in the scene.");
		}
		return instance;
	}

	public virtual void OnApplicationQuit() {
		// Clearing the cache makes the next GetInstance search the scene again.
		instance = null;
	}

	public virtual void Main() {
	}
}
