/*
 * Holds one track waypoint's settings and converts them to and from a pipe-separated string.
 * SetData only stores the string and ProcessData parses it into the fields. GetData writes the
 * fields back in the same order using the invariant culture, so a value written by GetData parses
 * back the same way.
 */
using UnityEngine;
using System;
using System.Globalization;

[System.Serializable]
public class Waypoint : MonoBehaviour {

	public bool isCheckpoint;
	public bool startWaypoint;
	public int waypointNumber;
	public Waypoint nextWaypoint;
	public Waypoint nextCheckpoint;
	public float speedLimit;
	public float driveThroughCenter;
	public float driveThroughWidth;

	// Raw data as saved in the track: number|checkpoint|start|speedLimit|center|width
	private string data = String.Empty;

	public virtual void SetData(string d) {
		data = d;
	}

	public virtual void ProcessData() {
		// The string needs at least six fields. With fewer, the indexing below throws.
		string[] v = data.Split('|');
		waypointNumber = int.Parse(v[0], CultureInfo.InvariantCulture);
		// Only the exact text "1" means true. Any other text means false.
		isCheckpoint = v[1] == "1";
		startWaypoint = v[2] == "1";
		speedLimit = float.Parse(v[3], CultureInfo.InvariantCulture);
		driveThroughCenter = float.Parse(v[4], CultureInfo.InvariantCulture);
		driveThroughWidth = float.Parse(v[5], CultureInfo.InvariantCulture);
	}

	public virtual string GetData() {
		CultureInfo c = CultureInfo.InvariantCulture;
		return waypointNumber.ToString(c) + "|" + (isCheckpoint ? "1" : "0") + "|" + (startWaypoint ? "1" : "0") + "|"
			+ speedLimit.ToString(c) + "|" + driveThroughCenter.ToString(c) + "|" + driveThroughWidth.ToString(c);
	}

	public virtual void Main() {
	}
}
