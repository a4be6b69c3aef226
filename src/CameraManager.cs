/*
 * Fades the direction-arrow material in and out and turns the arrow toward the player car's next
 * checkpoint each frame. ArrowFadeIn and ArrowFadeOut only set a target alpha, and Update then
 * moves the material alpha toward it. Start sets the alpha to 0, so the arrow begins invisible.
 * GetInstance finds the scene's one CameraManager on first use and caches it until the application
 * quits.
 */
using UnityEngine;

[System.Serializable]
public class CameraManager : MonoBehaviour {

	private static CameraManager instance;

	public SmoothFollow smoothFollow;
	public Car carTargetScript;
	// Parent arrow pointing at the player's next checkpoint; DirectionArrow on the arrow beside it copies it.
	public Transform directionArrow;
	public Material arrowMaterial;
	public float arrowFadeSpeed = 1;

	/// <summary>
	/// This is the alpha last written to the material, and Update compares it with the target to
	/// decide whether to keep fading.
	/// </summary>
	private float arrowAlpha;
	private float arrowTargetAlpha;

	public virtual void Start() {
		SetArrowAlpha(0);
	}

	public virtual void Update() {
		if (arrowAlpha == arrowTargetAlpha) return;
		// MoveTowards never overshoots, so the equality check above is eventually met. With fade
		// speed 1 and deltaTime 0.02, each frame moves the alpha by 0.02, so a full fade takes 1
		// s.
		SetArrowAlpha(Mathf.MoveTowards(arrowAlpha, arrowTargetAlpha, Time.deltaTime * arrowFadeSpeed));
	}

	public virtual void LateUpdate() {
		if (!carTargetScript || !carTargetScript.destinationCheckpoint) return;
		Vector3 dir = carTargetScript.destinationCheckpoint.transform.position - carTargetScript.transform.position;
		// When the checkpoint is straight above or below the car, the yaw is undefined, so the
		// arrow keeps its last rotation.
		if (dir.x == 0 && dir.z == 0) return;
		// Atan2(x, z) gives the yaw from +z toward +x, so a direction of (1, 0, 1) gives 45°. Only
		// the yaw is set, which keeps the arrow level.
		directionArrow.rotation = Quaternion.Euler(0, Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0);
	}

	public virtual void SetPosition(Vector3 pos) {
		Camera.main.transform.position = pos;
	}

	public virtual void ArrowFadeIn() {
		arrowTargetAlpha = 1;
	}

	public virtual void ArrowFadeOut() {
		arrowTargetAlpha = 0;
	}

	private void SetArrowAlpha(float a) {
		arrowAlpha = a;
		// The shown arrow uses this same material, so both arrows fade together.
		Color c = arrowMaterial.color;
		c.a = a;
		arrowMaterial.color = c;
	}

	public static CameraManager GetInstance() {
		if (null == instance) {
			instance = FindObjectOfType(typeof(CameraManager)) as CameraManager;
			if (null == instance) Debug.Log("Could not locate a CameraManager object. You have to have exactly one instance in the scene.");
		}
		return instance;
	}

	public virtual void OnApplicationQuit() {
		instance = null;
	}

	public virtual void Main() {
	}
}
