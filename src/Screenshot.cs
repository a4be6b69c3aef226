using UnityEngine;
using System.IO;

public class Screenshot {

	// Writes the screen to the next free "Screenshot-NNN.png" in the current folder.
	public static void TakeScreenshot() {
		int n = 1;
		while (File.Exists(string.Format("Screenshot-{0:000}.png", n))) n++;
		string fileName = string.Format("Screenshot-{0:000}.png", n);
		Application.CaptureScreenshot(fileName);
		Debug.Log("Screenshot saved: " + fileName);
	}
}
