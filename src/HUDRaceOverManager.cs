using UnityEngine;
using System.Collections;

/// <summary>
/// Singleton-style overlay for the end-of-race screen. Every text label comes as a front and shadow
/// pair that always receive the same string and are enabled together. All alpha changes go through
/// the eight fading materials, which are set to the same alpha as the headline front material.
/// </summary>
[System.Serializable]
public class HUDRaceOverManager : MonoBehaviour {
	// to access the single instance in the scene
	static HUDRaceOverManager instance;
	
	public GUIText frontText1;
	public GUIText shadowText1;
	public GUIText frontText2;
	public GUIText shadowText2;
	public GUIText frontText3;
	public GUIText shadowText3;
	public GUIText unlockStatusText;
	public GUIText unlockStatusShadowText;
	public Material frontMaterial1;
	public Material shadowMaterial1;
	public Material frontMaterial2;
	public Material shadowMaterial2;
	public Material frontMaterial3;
	public Material shadowMaterial3;
	public Material unlockStatusMaterial;
	public Material unlockStatusShadowMaterial;
	/// <summary>
	/// Alpha change per second. At 1 a full fade takes about one second. At 2 it takes about half a
	/// second. At zero or below, FadeIn never finishes.
	/// </summary>
	public float fadeSpeed      = 1;
	
	 /// <summary>
	 /// These hold the same Material references as the public fields, not copies. Changing their
	 /// alpha changes the shared material assets themselves, which is why OnApplicationQuit sets
	 /// them back to zero.
	 /// </summary>
	 private Material fadingFrontMaterial1;
	 private Material fadingShadowMaterial1;
	 private Material fadingFrontMaterial2;
	 private Material fadingShadowMaterial2;
	 private Material fadingFrontMaterial3;
	 private Material fadingShadowMaterial3; 
	 private Material fadingUnlockStatusMaterial; 
	 private Material fadingUnlockStatusShadowMaterial; 
	
	public virtual void Start () {
		// The unlock label starts blank so a previous race's status is not shown before
		// SetUnlockStatus is called.
		unlockStatusText.text = unlockStatusShadowText.text = string.Empty;
		
		fadingFrontMaterial1 = frontMaterial1;
		fadingShadowMaterial1 = shadowMaterial1;
		
		fadingFrontMaterial2 = frontMaterial2;
		fadingShadowMaterial2 = shadowMaterial2;
		
		fadingFrontMaterial3 = frontMaterial3;
		fadingShadowMaterial3 = shadowMaterial3;
		
		fadingUnlockStatusMaterial = unlockStatusMaterial;
		fadingUnlockStatusShadowMaterial = unlockStatusShadowMaterial;
		
		// Each block copies the material colour, sets only its alpha, and writes it back. Color is
		// a struct, so writing to .a on the property itself would not change the material.
		float r = 0;
		
		Color tempColor = fadingShadowMaterial3.color;
		fadingShadowMaterial3.color = tempColor;
		r = tempColor.a = r;
		fadingShadowMaterial3.color = tempColor;
		
		
		float w = r;
		tempColor = fadingFrontMaterial3.color;
		fadingFrontMaterial3.color = tempColor;
		w = tempColor.a = w;
		fadingFrontMaterial3.color = tempColor;
			
		float p = w;
		tempColor = fadingShadowMaterial2.color;
		fadingShadowMaterial2.color = tempColor;
		p = tempColor.a = p;
		fadingShadowMaterial2.color = tempColor;
		
		
		float i = p;
		tempColor = fadingFrontMaterial2.color;
		fadingFrontMaterial2.color = tempColor;
		i = tempColor.a = i;
		fadingFrontMaterial2.color = tempColor;
				
		float m = i;
		tempColor = fadingShadowMaterial1.color;
		fadingShadowMaterial1.color = tempColor;
		m = tempColor.a = m;
		fadingShadowMaterial1.color = tempColor;
		
		
		float j = m;
		tempColor = fadingFrontMaterial1.color;
		fadingFrontMaterial1.color = tempColor;
		j = tempColor.a = j;
		fadingFrontMaterial1.color = tempColor;
		
		float n = j;
		tempColor = fadingUnlockStatusShadowMaterial.color;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		n = tempColor.a = n;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		
		
		float v = n;
		tempColor = fadingUnlockStatusMaterial.color;
		fadingUnlockStatusMaterial.color = tempColor;
		v = tempColor.a = v;
		fadingUnlockStatusMaterial.color = tempColor;
		
		// Texts stay disabled while transparent, so the overlay is invisible and nothing renders
		// until FadeIn runs.
		ToggleRenderer(false);
	}
	
	/// <summary>
	/// Coroutine that enables the texts and raises alpha each frame until the headline front
	/// material reaches 1. Every other material copies that alpha, so all labels fade together.
	/// </summary>
	public virtual IEnumerator FadeIn () {	
		ToggleRenderer(true);
		
		Color tempColor;
		
		// The headline front material alone drives the loop. The other materials only follow its
		// value, so they are never tested.
		while (fadingFrontMaterial1.color.a < 1) {
			// At 60 fps with fadeSpeed 1 this adds about 0.0167 per frame, so the fade takes about
			// 60 frames. The last step can push alpha a little above 1.
			float z = fadingFrontMaterial1.color.a + Time.deltaTime * fadeSpeed;
			tempColor = fadingFrontMaterial1.color;
		    fadingFrontMaterial1.color = tempColor;
		    z = tempColor.a = z;
			fadingFrontMaterial1.color = tempColor;
			
			float d = fadingFrontMaterial1.color.a;
			tempColor = fadingShadowMaterial3.color;
			fadingShadowMaterial3.color = tempColor;
			d = tempColor.a = d;
			fadingShadowMaterial3.color = tempColor;
		
			
			float e = d;
			tempColor = fadingFrontMaterial3.color;
			fadingFrontMaterial3.color = tempColor;
			e = tempColor.a = e;
			fadingFrontMaterial3.color = tempColor;
			
			float g = e;
			tempColor = fadingShadowMaterial2.color;
			fadingShadowMaterial2.color = tempColor;
			g = tempColor.a = g;
			fadingShadowMaterial2.color = tempColor;
			
			
			float h = g;
			tempColor = fadingFrontMaterial2.color;
			fadingFrontMaterial2.color = tempColor;
			h = tempColor.a = h;
			fadingFrontMaterial2.color = tempColor;
					
			float k = h;
			tempColor = fadingShadowMaterial1.color;
			fadingShadowMaterial1.color = tempColor;
			k = tempColor.a = k;
			fadingShadowMaterial1.color = tempColor;
			
			
			float l = k;
			tempColor = fadingUnlockStatusShadowMaterial.color;
			fadingUnlockStatusShadowMaterial.color = tempColor;
			l = tempColor.a = l;
			fadingUnlockStatusShadowMaterial.color = tempColor;
			
			
			float o = l;
			tempColor = fadingUnlockStatusMaterial.color;
			fadingUnlockStatusMaterial.color = tempColor;
			o = tempColor.a = o;
			fadingUnlockStatusMaterial.color = tempColor;
			
			// Yielding null waits one frame, so the alpha advances once per rendered frame.
			yield return null;
		}
		
		
		// Snaps every material except the headline front to exactly 1, since the loop can finish
		// slightly above it. The headline front keeps its overshoot value, which still counts as
		// opaque.
		float t = 1;
		
		tempColor = fadingShadowMaterial2.color;
		fadingShadowMaterial2.color = tempColor;
		t = tempColor.a = t;
		fadingShadowMaterial2.color = tempColor;
		
		
		float x = t;
		tempColor = fadingFrontMaterial3.color;
		fadingFrontMaterial3.color = tempColor;
		x = tempColor.a = x;
		fadingFrontMaterial3.color = tempColor;
			
		float y = x;
		tempColor = fadingShadowMaterial3.color;
		fadingShadowMaterial3.color = tempColor;
		y = tempColor.a = y;
		fadingShadowMaterial3.color = tempColor;
		
		
		float p = y;
		tempColor = fadingFrontMaterial2.color;
		fadingFrontMaterial2.color = tempColor;
		p = tempColor.a = p;
		fadingFrontMaterial2.color = tempColor;
				
		float r = p;
		tempColor = fadingShadowMaterial1.color;
		fadingShadowMaterial1.color = tempColor;
		r = tempColor.a = r;
		fadingShadowMaterial1.color = tempColor;
		
		
		float i = r;
		tempColor = fadingFrontMaterial1.color;
		fadingFrontMaterial1.color = tempColor;
		i = tempColor.a = i;
		fadingFrontMaterial1.color = tempColor;
		
		float m = i;
		tempColor = fadingUnlockStatusShadowMaterial.color;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		m = tempColor.a = m;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		
		
		float v = m;
		tempColor = fadingUnlockStatusMaterial.color;
		fadingUnlockStatusMaterial.color = tempColor;
		v = tempColor.a = v;
		fadingUnlockStatusMaterial.color = tempColor;
	}
	
	/// <summary>
	/// Coroutine that mirrors FadeIn: it lowers alpha until the headline front reaches 0, then
	/// disables the texts. Called on an overlay that is already transparent, it skips the loop and
	/// only forces alpha to 0 and hides the texts.
	/// </summary>
	public virtual IEnumerator FadeOut () {		
		Color tempColor;
		
		while (fadingFrontMaterial1.color.a > 0) {
			// The last step can take alpha below 0. The block after the loop clamps it back to
			// exactly 0.
			float x = fadingFrontMaterial1.color.a - Time.deltaTime * fadeSpeed;
			tempColor = fadingFrontMaterial1.color;
		    fadingFrontMaterial1.color = tempColor;
		    x = tempColor.a = x;
			fadingFrontMaterial1.color = tempColor;
			
			float y = fadingFrontMaterial1.color.a;
			tempColor = fadingShadowMaterial3.color;
			fadingShadowMaterial3.color = tempColor;
			y = tempColor.a = y;
			fadingShadowMaterial3.color = tempColor;
			
			float z = y;
			tempColor = fadingFrontMaterial3.color;
			fadingFrontMaterial3.color = tempColor;
			z = tempColor.a = z;
			fadingFrontMaterial3.color = tempColor;
			
			float d = z;
			tempColor = fadingShadowMaterial2.color;
			fadingShadowMaterial2.color = tempColor;
			d = tempColor.a = d;
			fadingShadowMaterial2.color = tempColor;
			
			
			float e = d;
			tempColor = fadingFrontMaterial2.color;
			fadingFrontMaterial2.color = tempColor;
			e = tempColor.a = e;
			fadingFrontMaterial2.color = tempColor;
					
			float g = e;
			tempColor = fadingShadowMaterial1.color;
			fadingShadowMaterial1.color = tempColor;
			g = tempColor.a = g;
			fadingShadowMaterial1.color = tempColor;
			
			float k = g;
			tempColor = fadingUnlockStatusShadowMaterial.color;
			fadingUnlockStatusShadowMaterial.color = tempColor;
			k = tempColor.a = k;
			fadingUnlockStatusShadowMaterial.color = tempColor;
			
			
			float t = k;
			tempColor = fadingUnlockStatusMaterial.color;
			fadingUnlockStatusMaterial.color = tempColor;
			t = tempColor.a = t;
			fadingUnlockStatusMaterial.color = tempColor;
			
			yield return null;
		}
		
		float v = 0;
		
		tempColor = fadingShadowMaterial3.color;
		fadingShadowMaterial3.color = tempColor;
		v = tempColor.a = v;
		fadingShadowMaterial3.color = tempColor;
		
		
		float w = v;
		tempColor = fadingFrontMaterial3.color;
		fadingFrontMaterial3.color = tempColor;
		w = tempColor.a = w;
		fadingFrontMaterial3.color = tempColor;
			
		float p = w;
		tempColor = fadingShadowMaterial2.color;
		fadingShadowMaterial2.color = tempColor;
		p = tempColor.a = p;
		fadingShadowMaterial2.color = tempColor;
		
		
		float i = p;
		tempColor = fadingFrontMaterial2.color;
		fadingFrontMaterial2.color = tempColor;
		i = tempColor.a = i;
		fadingFrontMaterial2.color = tempColor;
				
		float m = i;
		tempColor = fadingShadowMaterial1.color;
		fadingShadowMaterial1.color = tempColor;
		m = tempColor.a = m;
		fadingShadowMaterial1.color = tempColor;
		
		
		float q = m;
		tempColor = fadingFrontMaterial1.color;
		fadingFrontMaterial1.color = tempColor;
		q = tempColor.a = q;
		fadingFrontMaterial1.color = tempColor;
		
		float s = q;
		tempColor = fadingUnlockStatusShadowMaterial.color;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		s = tempColor.a = s;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		
		
		float j = s;
		tempColor = fadingUnlockStatusMaterial.color;
		fadingUnlockStatusMaterial.color = tempColor;
		j = tempColor.a = j;
		fadingUnlockStatusMaterial.color = tempColor;
		
		// Texts are disabled only after every alpha is 0, so they never vanish while still partly
		// visible.
		ToggleRenderer(false);
	}
	
	/// <summary>
	/// Turns all eight labels on or off together. This does not change their alpha.
	/// </summary>
	public virtual void ToggleRenderer (bool value) {
		frontText1.enabled = value;
		shadowText1.enabled = value;
		frontText2.enabled = value;
		shadowText2.enabled = value;
		frontText3.enabled = value;
		shadowText3.enabled = value;
		unlockStatusText.enabled = value;
		unlockStatusShadowText.enabled = value;
	}

	public virtual void SetHeadline (string text) {
		frontText1.text = shadowText1.text = text;
	}

	public virtual void SetLeftText (string text) {
		frontText2.text = shadowText2.text = text;
	}

	public virtual void SetRightText (string text) {
		frontText3.text = shadowText3.text = text;
	}
	
	public virtual void SetUnlockStatus (string text) {
		unlockStatusText.text = unlockStatusShadowText.text = text;
	}

	// to locate any instance of this script 
	public static HUDRaceOverManager GetInstance () {
		// only bother scanning for the instance if this variable is actually empty
		if (null == instance) {
			instance = (HUDRaceOverManager) FindObjectOfType(typeof(HUDRaceOverManager));
			if (null == instance) {
				// Returns null in this case. Callers have to handle a missing overlay.
				Debug.Log("Could not locate a HUDRaceOverManager object. You have to have exactly one instance in the scene.");
			}
		}	
		return instance;
	}

	/// <summary>
	/// Resets the shared material assets to fully transparent so they do not stay opaque for the
	/// next start. The cached instance is cleared as well.
	/// </summary>
	public virtual void OnApplicationQuit () {
		float i = 0;
		
		Color tempColor = fadingShadowMaterial3.color;
		fadingShadowMaterial3.color = tempColor;
		i = tempColor.a = i;
		fadingShadowMaterial3.color = tempColor;
		
		
		float g = i;
		tempColor = fadingFrontMaterial3.color;
		fadingFrontMaterial3.color = tempColor;
		g = tempColor.a = g;
		fadingFrontMaterial3.color = tempColor;
			
		float h = g;
		tempColor = fadingShadowMaterial2.color;
		fadingShadowMaterial2.color = tempColor;
		h = tempColor.a = h;
		fadingShadowMaterial2.color = tempColor;
		
		
		float k = h;
		tempColor = fadingFrontMaterial2.color;
		fadingFrontMaterial2.color = tempColor;
		k = tempColor.a = k;
		fadingFrontMaterial2.color = tempColor;
				
		float t = k;
		tempColor = fadingShadowMaterial1.color;
		fadingShadowMaterial1.color = tempColor;
		t = tempColor.a = t;
		fadingShadowMaterial1.color = tempColor;
		
		
		float j = t;
		tempColor = fadingFrontMaterial1.color;
		fadingFrontMaterial1.color = tempColor;
		j = tempColor.a = j;
		fadingFrontMaterial1.color = tempColor;
		
		float l = j;
		tempColor = fadingUnlockStatusShadowMaterial.color;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		l = tempColor.a = l;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		
		
		float f = l;
		tempColor = fadingUnlockStatusMaterial.color;
		fadingUnlockStatusMaterial.color = tempColor;
		f = tempColor.a = f;
		fadingUnlockStatusMaterial.color = tempColor;
		
		ToggleRenderer(false);
		
		instance = null;		
	}		
}
