// Stands in for the Unity standard-asset script Skidmarks, written for this headless build; marks are kept as data only.
using UnityEngine;

public class Skidmarks : MonoBehaviour {
	public struct Mark {
		public Vector3 pos;
		public Vector3 normal;
		public float intensity;
		public int lastIndex;
	}

	public const int MaxMarks = 256;
	public Mark[] marks = new Mark[MaxMarks];
	public int count;
	private int next;

	// Stores a mark in the ring buffer (the oldest is overwritten) and returns its index;
	// lastIndex links it to the previous mark of the same wheel (-1: none).
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex) {
		int index = next;
		marks[index] = new Mark { pos = pos, normal = normal, intensity = Mathf.Clamp01(intensity), lastIndex = lastIndex };
		next = (next + 1) % MaxMarks;
		if (count < MaxMarks) count++;
		return index;
	}
}
