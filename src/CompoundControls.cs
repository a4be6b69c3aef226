/*
 * Static wrappers around GUI.Button that play the FatButton sound through the SoundManager
 * singleton on the frame a click registers, and return whether it did. Like any immediate-mode GUI
 * call, they must run inside an OnGUI pass.
 */
using UnityEngine;

public class CompoundControls : MonoBehaviour {
	
	public static bool SoundButton(Rect screenRect, string labelText, GUIStyle style) {
		if(GUI.Button(screenRect, labelText, style)) {
			
			SoundManager.GetInstance().PlaySound(eSound.FatButton);
			return true;
		}
		return false;
	}
	
	public static bool SoundButton(Rect screenRect, string labelText, string labelText2, GUIStyle style) {
		// The first string is the visible label, and the tooltip holds both strings joined, which
		// GUI.tooltip then reports.
		if(GUI.Button(screenRect, new GUIContent(labelText, (labelText + labelText2)), style)) {
			
			SoundManager.GetInstance().PlaySound(eSound.FatButton);
			return true;
		}
		return false;
	}
	
	public static bool SoundButton(Rect screenRect, string labelText, string labelText2) {
		if(GUI.Button(screenRect, new GUIContent(labelText, (labelText + labelText2)))) {
			SoundManager.GetInstance().PlaySound(eSound.FatButton);
			return true;
		}
		return false;
	}
	
	public static bool SoundButton(Rect screenRect, string labelText) {
		if(GUI.Button(screenRect, new GUIContent(labelText, labelText))) {
			SoundManager.GetInstance().PlaySound(eSound.FatButton);
			return true;
		} return false;
	}
	
	public virtual void Main() {
	}

}
