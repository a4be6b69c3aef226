/*
 * Keeps the object turned like the main camera and fades its material's alpha up to 1, or hides it
 * at once.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LookAtCamera : MonoBehaviour {

	// Turned like the camera, so the number faces it.
	public virtual void LateUpdate() {
		if (Camera.main) transform.rotation = Camera.main.transform.rotation;
	}

	public virtual IEnumerator FadeIn(float speed) {
		renderer.enabled = true;
		Color c = renderer.material.color;
		// The colour is read again after each frame, so alpha changes made elsewhere during the
		// fade still count.
		while (c.a < 1) {
			c.a = Mathf.Min(1, c.a + Time.deltaTime * speed);
			renderer.material.color = c;
			yield return null;
			c = renderer.material.color;
		}
	}

	public virtual void TurnOff() {
		// Stopping a running FadeIn keeps it from raising the alpha again after the object is
		// hidden.
		StopAllCoroutines();
		Color c = renderer.material.color;
		c.a = 0;
		renderer.material.color = c;
		renderer.enabled = false;
	}

	public virtual void Main() {
	}
}
