/*
 * Shows the player's cup ranking as a front and shadow GUIText pair and fades it in and out
 * through material alpha. While the ranking is shown, Update refreshes the ordinal text from
 * GameManager at a fixed interval. FadeIn clears the text and turns refreshing on, and FadeOut
 * fades the pair away before turning refreshing off. GetInstance finds and caches the instance on
 * demand.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HUDRankingManager : MonoBehaviour {
	// to access the single instance in the scene
	static HUDRankingManager instance;
	
	public GUIText frontText;
	public GUIText shadowText;
	public Material frontMaterial;
	public Material shadowMaterial;
	public float fadeSpeed   = 1;
	
	/// <summary>
	/// These are the same Material references as the public fields, so alpha changes reach those
	/// materials directly.
	/// </summary>
	private Material fadingFrontMaterial;
	private Material fadingShadowMaterial;
	
	/// <summary>
	/// Gates Update; it is true from the start of FadeIn until FadeOut finishes.
	/// </summary>
	private bool updateDisplay;
		
	private string rankText = string.Empty;
	private float nextUpdate;	
	/// <summary>
	/// The number of seconds between rank refreshes. nextUpdate holds the Time.time after which the
	/// next refresh may run.
	/// </summary>
	private float nextUpdateInterval = 0.6f;
	
	public virtual void Start () {
		fadingFrontMaterial = frontMaterial;
		fadingShadowMaterial = shadowMaterial;
		
		updateDisplay = false;
		
		Color tempColor = fadingShadowMaterial.color;
		tempColor.a = 0;
		fadingShadowMaterial.color = tempColor;
			
		tempColor = fadingFrontMaterial.color;
		tempColor.a = 0;
		fadingFrontMaterial.color = tempColor;
	}
	
	public virtual IEnumerator FadeIn () {	
		frontText.text = shadowText.text = string.Empty;
		
		updateDisplay = true;
		// The first rank appears 0.6 seconds after the fade begins, because the text was just
		// cleared.
		nextUpdate = Time.time + nextUpdateInterval;
		
		Color tempColor;
		
		while (fadingFrontMaterial.color.a < 1) {
			tempColor = fadingFrontMaterial.color;
			tempColor.a = fadingFrontMaterial.color.a + Time.deltaTime * fadeSpeed;
			fadingFrontMaterial.color = tempColor;
			
			tempColor = fadingShadowMaterial.color;
			tempColor.a = fadingFrontMaterial.color.a;
			fadingShadowMaterial.color = tempColor;
			
			yield return null;
		}
		
		// Only the front alpha is set to 1 here; the shadow keeps the last value that the loop
		// copied to it.
		tempColor = fadingFrontMaterial.color;
		tempColor.a = 1;
		fadingFrontMaterial.color = tempColor;
	}
	
	public virtual IEnumerator FadeOut () {
		nextUpdate = Time.time + nextUpdateInterval;
		
		Color tempColor;
		
		while (fadingFrontMaterial.color.a > 0) {
			tempColor = fadingFrontMaterial.color;
			tempColor.a = fadingFrontMaterial.color.a - Time.deltaTime * fadeSpeed;
			fadingFrontMaterial.color = tempColor;
			
			tempColor = fadingShadowMaterial.color;
			tempColor.a = fadingFrontMaterial.color.a;
			fadingShadowMaterial.color = tempColor;
			
			yield return null;
		}
		
		tempColor = fadingFrontMaterial.color;
		tempColor.a = 0;
		fadingFrontMaterial.color = tempColor;
		
		// Refreshing stops only after the fade, so the rank keeps updating while it fades out.
		updateDisplay = false;
	}
	
	public virtual void Update () {
		if (false == updateDisplay) {
			return;
		}
		
		if (Time.time <= nextUpdate) {
			return;
		}
		
		// Outside cup mode the text is blanked. In cup mode, ranks 1, 2 and 3 get their own
		// suffixes and every other rank gets th, so rank 5 shows 5th.
		if (GameManager.GetInstance().raceMode == RaceMode.CUP) {
			int myRank = GameManager.GetInstance().playerCarScript.ranking;
			if (1 == myRank) {
				rankText = "1st";
			} else if (2 == myRank) {
				rankText = "2nd";
			} else if (3 == myRank) {
				rankText = "3rd";
			} else {
				rankText = (GameManager.GetInstance().playerCarScript.ranking + "th");
			}
		} else {
			rankText = string.Empty;
		}
		
		frontText.text = shadowText.text = rankText;
		
		// Scheduling the next refresh from the current time keeps refreshes at least 0.6 seconds
		// apart, even after a slow frame.
		nextUpdate = Time.time + nextUpdateInterval;
	}

	// to locate any instance of this script 
	public static HUDRankingManager GetInstance () {
		// only bother scanning for the instance if this variable is actually empty
		if (null == instance) {
			instance = (HUDRankingManager) FindObjectOfType(typeof(HUDRankingManager));
			if (null == instance) {
				Debug.Log("Could not locate a HUDMessageManager object. You have to have exactly one instance in the scene.");
			}
		}	
		return instance;
	}
	
	public virtual void OnApplicationQuit () {
		Color tempColor = fadingShadowMaterial.color;
		tempColor.a = 0;
		fadingShadowMaterial.color = tempColor;
			
		tempColor = fadingFrontMaterial.color;
		tempColor.a = 0;
		fadingFrontMaterial.color = tempColor;
		
		// Drops the cached instance so that a later GetInstance searches the scene again.
		instance = null;
	}		
}
