/*
 * Shared static state: hover constants, a GUI fade, and price formatting. FadeIn and FadeOut set
 * both the starting alpha and the direction. GuiFader must be called in every OnGUI pass to
 * advance the alpha and apply it to GUI.color.
 */
using UnityEngine;
using System.Collections;

public class Globals : MonoBehaviour {

	//#############################################################  POD ##################################
	public static float hoverHeight  = 4.0f;
	public static float hoverSpeed = 7.0f;
	
	public static float guiFadeSpeed = 1.8f;
	public static float guiAlpha = 1.0f;
	public static GuiFade guiFade = GuiFade.STAY;
	
	public static bool guiTransition;
	
	//#######################################################  FUNCTIONS #################################
	public static void GuiFader() {
		if(guiFade == GuiFade.OUT) {
			guiAlpha -= Time.deltaTime * guiFadeSpeed;
		} else if(guiFade == GuiFade.IN) {
			guiAlpha += Time.deltaTime * guiFadeSpeed;
		}
		
		guiAlpha = Mathf.Clamp(guiAlpha, 0.0f, 1.0f);
		Color guiColor = UnityEngine.GUI.color;
		guiColor.a = guiAlpha;
		UnityEngine.GUI.color = guiColor;
	}
	
	public static void FadeIn() {
		guiAlpha = 0f;
		guiFade = GuiFade.IN;
	}
		
	public static void FadeOut() {
		guiAlpha = 1f;
		guiFade = GuiFade.OUT;
	}
	
	public static void SetAlpha(float value) {
		guiAlpha = value;
	}
	
	/// <summary>
	/// A coroutine: it takes effect only through StartCoroutine, and it holds guiTransition true
	/// for 0.4 seconds.
	/// </summary>
	public static IEnumerator GuiPreFade() {
		guiFade = GuiFade.OUT;
		guiTransition = true;
		
		yield return new WaitForSeconds(0.4f);
		guiTransition = false;
	}
		
	public static void GuiPostFade() {
		guiFade = GuiFade.IN;
	}
	
	public static string FormatPrice(int price) {
		string priceS = string.Empty + price;
		int x = 0;
		
		// Walks backward through the digits and inserts a comma before every third one, stopping
		// before any minus sign. For example, 1234567 becomes $1,234,567 and -1234 becomes
		// $-1,234.
		for(int k = priceS.Length; k > (price < 0 ? 1 : 0); k--) {
			if(x == 3) {
				priceS = priceS.Insert(k, ",");
				x = 0;
			}
			x++;
		}
		
		priceS = "$" + priceS;
		
		return priceS;
		
	}
	
	
	public virtual void Main() {
	}

}
