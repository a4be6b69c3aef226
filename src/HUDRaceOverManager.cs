/*
 * Shows the end-of-race screen as four pairs of GUIText lines, each a front text over a shadow
 * text with the same string, and fades them in and out together by changing the alpha of their
 * materials. Start blanks the unlock-status line, sets every alpha to 0 and disables the texts.
 * The Set methods fill in the strings. FadeIn and FadeOut run as coroutines, and in both the first
 * front material's alpha drives the other seven on each frame. GetInstance finds and caches the
 * scene instance on demand, and OnApplicationQuit clears that cache.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One component is expected per scene, and other code reaches it through the cached static
/// instance that GetInstance returns.
/// </summary>
[System.Serializable]
public class HUDRaceOverManager : MonoBehaviour {
	// to access the single instance in the scene
	static HUDRaceOverManager instance;
	
	/// <summary>
	/// Each front text has a shadow partner that gets the same string from the matching Set method
	/// and the same enabled state from ToggleRenderer.
	/// </summary>
	public GUIText frontText1;
	public GUIText shadowText1;
	public GUIText frontText2;
	public GUIText shadowText2;
	public GUIText frontText3;
	public GUIText shadowText3;
	public GUIText unlockStatusText;
	public GUIText unlockStatusShadowText;
	/// <summary>
	/// Only the alpha of these materials' colours is animated; every fade leaves their RGB as it
	/// is.
	/// </summary>
	public Material frontMaterial1;
	public Material shadowMaterial1;
	public Material frontMaterial2;
	public Material shadowMaterial2;
	public Material frontMaterial3;
	public Material shadowMaterial3;
	public Material unlockStatusMaterial;
	public Material unlockStatusShadowMaterial;
	public float fadeSpeed      = 1;
	
	 /// <summary>
	 /// These hold the same Material references as the public fields, not copies, so alpha written
	 /// here changes those materials wherever they are used.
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
		// Only the unlock line is cleared here; the headline and the side texts keep their strings
		// until a Set method replaces them.
		unlockStatusText.text = unlockStatusShadowText.text = string.Empty;
		
		fadingFrontMaterial1 = frontMaterial1;
		fadingShadowMaterial1 = shadowMaterial1;
		
		fadingFrontMaterial2 = frontMaterial2;
		fadingShadowMaterial2 = shadowMaterial2;
		
		fadingFrontMaterial3 = frontMaterial3;
		fadingShadowMaterial3 = shadowMaterial3;
		
		fadingUnlockStatusMaterial = unlockStatusMaterial;
		fadingUnlockStatusShadowMaterial = unlockStatusShadowMaterial;
		
		// Every alpha starts at 0 so that a later FadeIn rises from fully transparent.
		Color tempColor = fadingShadowMaterial3.color;
		tempColor.a = 0;
		fadingShadowMaterial3.color = tempColor;
		
		
		tempColor = fadingFrontMaterial3.color;
		tempColor.a = 0;
		fadingFrontMaterial3.color = tempColor;
			
		tempColor = fadingShadowMaterial2.color;
		tempColor.a = 0;
		fadingShadowMaterial2.color = tempColor;
		
		
		tempColor = fadingFrontMaterial2.color;
		tempColor.a = 0;
		fadingFrontMaterial2.color = tempColor;
				
		tempColor = fadingShadowMaterial1.color;
		tempColor.a = 0;
		fadingShadowMaterial1.color = tempColor;
		
		
		tempColor = fadingFrontMaterial1.color;
		tempColor.a = 0;
		fadingFrontMaterial1.color = tempColor;
		
		tempColor = fadingUnlockStatusShadowMaterial.color;
		tempColor.a = 0;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		
		
		tempColor = fadingUnlockStatusMaterial.color;
		tempColor.a = 0;
		fadingUnlockStatusMaterial.color = tempColor;
		
		// The texts are also disabled, which keeps them hidden until FadeIn enables them again.
		ToggleRenderer(false);
	}
	
	public virtual IEnumerator FadeIn () {	
		// The texts are enabled before the loop so that each alpha step is visible. The fade
		// resumes from the current alpha, so a call after a partial FadeOut starts part-way.
		ToggleRenderer(true);
		
		Color tempColor;
		
		// Only the first front material's alpha is advanced, and the other seven copy it, so all
		// the texts stay in step. Example: with fadeSpeed 1 at 60 frames per second, each frame
		// adds about 0.0167, so alpha reaches 1 after about 60 frames, roughly one second.
		// fadeSpeed must be positive or the loop never ends.
		while (fadingFrontMaterial1.color.a < 1) {
			tempColor = fadingFrontMaterial1.color;
			tempColor.a = fadingFrontMaterial1.color.a + Time.deltaTime * fadeSpeed;
			fadingFrontMaterial1.color = tempColor;
			
			tempColor = fadingShadowMaterial3.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingShadowMaterial3.color = tempColor;
		
			
			tempColor = fadingFrontMaterial3.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingFrontMaterial3.color = tempColor;
			
			tempColor = fadingShadowMaterial2.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingShadowMaterial2.color = tempColor;
			
			
			tempColor = fadingFrontMaterial2.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingFrontMaterial2.color = tempColor;
					
			tempColor = fadingShadowMaterial1.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingShadowMaterial1.color = tempColor;
			
			
			tempColor = fadingUnlockStatusShadowMaterial.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingUnlockStatusShadowMaterial.color = tempColor;
			
			
			tempColor = fadingUnlockStatusMaterial.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingUnlockStatusMaterial.color = tempColor;
			
			// Yielding null resumes the loop on the next frame, so Time.deltaTime is that frame's
			// duration.
			yield return null;
		}
		
		
		// Snaps every material to exactly 1, since the loop can finish slightly above it.
		tempColor = fadingShadowMaterial2.color;
		tempColor.a = 1;
		fadingShadowMaterial2.color = tempColor;
		
		
		tempColor = fadingFrontMaterial3.color;
		tempColor.a = 1;
		fadingFrontMaterial3.color = tempColor;
			
		tempColor = fadingShadowMaterial3.color;
		tempColor.a = 1;
		fadingShadowMaterial3.color = tempColor;
		
		
		tempColor = fadingFrontMaterial2.color;
		tempColor.a = 1;
		fadingFrontMaterial2.color = tempColor;
				
		tempColor = fadingShadowMaterial1.color;
		tempColor.a = 1;
		fadingShadowMaterial1.color = tempColor;
		
		
		tempColor = fadingFrontMaterial1.color;
		tempColor.a = 1;
		fadingFrontMaterial1.color = tempColor;
		
		tempColor = fadingUnlockStatusShadowMaterial.color;
		tempColor.a = 1;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		
		
		tempColor = fadingUnlockStatusMaterial.color;
		tempColor.a = 1;
		fadingUnlockStatusMaterial.color = tempColor;
	}
	
	/// <summary>
	/// Runs FadeIn in reverse. Both coroutines write the same alphas, so starting one while the
	/// other is running makes them pull against each other.
	/// </summary>
	public virtual IEnumerator FadeOut () {		
		Color tempColor;
		
		// The loop stops once the driving alpha is at or below 0, which can overshoot below zero
		// (for example 0.01 minus 0.0167). The block after the loop then sets all eight alphas to
		// exactly 0.
		while (fadingFrontMaterial1.color.a > 0) {
			tempColor = fadingFrontMaterial1.color;
			tempColor.a = fadingFrontMaterial1.color.a - Time.deltaTime * fadeSpeed;
			fadingFrontMaterial1.color = tempColor;
			
			tempColor = fadingShadowMaterial3.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingShadowMaterial3.color = tempColor;
			
			tempColor = fadingFrontMaterial3.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingFrontMaterial3.color = tempColor;
			
			tempColor = fadingShadowMaterial2.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingShadowMaterial2.color = tempColor;
			
			
			tempColor = fadingFrontMaterial2.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingFrontMaterial2.color = tempColor;
					
			tempColor = fadingShadowMaterial1.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingShadowMaterial1.color = tempColor;
			
			tempColor = fadingUnlockStatusShadowMaterial.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingUnlockStatusShadowMaterial.color = tempColor;
			
			
			tempColor = fadingUnlockStatusMaterial.color;
			tempColor.a = fadingFrontMaterial1.color.a;
			fadingUnlockStatusMaterial.color = tempColor;
			
			yield return null;
		}
		
		tempColor = fadingShadowMaterial3.color;
		tempColor.a = 0;
		fadingShadowMaterial3.color = tempColor;
		
		
		tempColor = fadingFrontMaterial3.color;
		tempColor.a = 0;
		fadingFrontMaterial3.color = tempColor;
			
		tempColor = fadingShadowMaterial2.color;
		tempColor.a = 0;
		fadingShadowMaterial2.color = tempColor;
		
		
		tempColor = fadingFrontMaterial2.color;
		tempColor.a = 0;
		fadingFrontMaterial2.color = tempColor;
				
		tempColor = fadingShadowMaterial1.color;
		tempColor.a = 0;
		fadingShadowMaterial1.color = tempColor;
		
		
		tempColor = fadingFrontMaterial1.color;
		tempColor.a = 0;
		fadingFrontMaterial1.color = tempColor;
		
		tempColor = fadingUnlockStatusShadowMaterial.color;
		tempColor.a = 0;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		
		
		tempColor = fadingUnlockStatusMaterial.color;
		tempColor.a = 0;
		fadingUnlockStatusMaterial.color = tempColor;
		
		// The texts are disabled only after alpha reaches 0, so the fade plays out before they
		// vanish.
		ToggleRenderer(false);
	}
	
	/// <summary>
	/// Sets enabled on all eight GUIText components at once and leaves their strings and material
	/// alpha unchanged.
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

	/// <summary>
	/// The headline, left and right setters each write one string to both the front and the shadow
	/// text of their pair.
	/// </summary>
	public virtual void SetHeadline (string text) {
		frontText1.text = shadowText1.text = text;
	}

	public virtual void SetLeftText (string text) {
		frontText2.text = shadowText2.text = text;
	}

	public virtual void SetRightText (string text) {
		frontText3.text = shadowText3.text = text;
	}
	
	/// <summary>
	/// An empty string here leaves the unlock line blank while it still fades along with the
	/// others.
	/// </summary>
	public virtual void SetUnlockStatus (string text) {
		unlockStatusText.text = unlockStatusShadowText.text = text;
	}

	// to locate any instance of this script 
	public static HUDRaceOverManager GetInstance () {
		// only bother scanning for the instance if this variable is actually empty
		if (null == instance) {
			// FindObjectOfType returns an active instance or null, and the result stays cached
			// until OnApplicationQuit clears it.
			instance = (HUDRaceOverManager) FindObjectOfType(typeof(HUDRaceOverManager));
			if (null == instance) {
				Debug.Log("Could not locate a HUDRaceOverManager object. You have to have exactly one instance in the scene.");
			}
		}	
		return instance;
	}

	/// <summary>
	/// Sets all eight alphas to 0 and hides the texts, so the shared materials are left transparent
	/// after play. It then drops the cached instance so that a later GetInstance searches the scene
	/// again.
	/// </summary>
	public virtual void OnApplicationQuit () {
		Color tempColor = fadingShadowMaterial3.color;
		tempColor.a = 0;
		fadingShadowMaterial3.color = tempColor;
		
		
		tempColor = fadingFrontMaterial3.color;
		tempColor.a = 0;
		fadingFrontMaterial3.color = tempColor;
			
		tempColor = fadingShadowMaterial2.color;
		tempColor.a = 0;
		fadingShadowMaterial2.color = tempColor;
		
		
		tempColor = fadingFrontMaterial2.color;
		tempColor.a = 0;
		fadingFrontMaterial2.color = tempColor;
				
		tempColor = fadingShadowMaterial1.color;
		tempColor.a = 0;
		fadingShadowMaterial1.color = tempColor;
		
		
		tempColor = fadingFrontMaterial1.color;
		tempColor.a = 0;
		fadingFrontMaterial1.color = tempColor;
		
		tempColor = fadingUnlockStatusShadowMaterial.color;
		tempColor.a = 0;
		fadingUnlockStatusShadowMaterial.color = tempColor;
		
		
		tempColor = fadingUnlockStatusMaterial.color;
		tempColor.a = 0;
		fadingUnlockStatusMaterial.color = tempColor;
		
		ToggleRenderer(false);
		
		instance = null;		
	}		
}
