/*
 * Shows and hides the menu background plane, and fades its material alpha out to 0 or in to 1 over
 * several frames.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MenuBackgroundPlane : MonoBehaviour {

	public virtual void ToggleDisplay(bool show) {
		renderer.enabled = show;
	}

	// Speed is alpha per second; 0 hides at once.
	public virtual IEnumerator FadeOut(float speed) {
		Color c = renderer.material.color;
		while (speed > 0 && c.a > 0) {
			c.a = Mathf.Max(0, c.a - Time.deltaTime * speed);
			renderer.material.color = c;
			yield return null;
			c = renderer.material.color;
		}
		// The alpha is forced to 0 here too, which covers a speed of 0 skipping the loop.
		c.a = 0;
		renderer.material.color = c;
		renderer.enabled = false;
	}

	public virtual IEnumerator FadeInWithSpeed(float delay, float speed) {
		renderer.enabled = true;
		// The renderer is already on during the delay, showing whatever alpha the material had.
		yield return new WaitForSeconds(delay);
		Color c = renderer.material.color;
		while (c.a < 1) {
			c.a = Mathf.Min(1, c.a + Time.deltaTime * speed);
			renderer.material.color = c;
			yield return null;
			c = renderer.material.color;
		}
	}

	public virtual void Main() {
	}
}
