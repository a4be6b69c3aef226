using UnityEngine;

/// <summary>
/// Sound indexes used by the GUI controls.
/// </summary>
public class eSound {
	public const int FatButton = (int)Sounds.Button_Click;
}
