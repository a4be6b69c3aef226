using UnityEngine;

[System.Serializable]
public class WaypointManager : MonoBehaviour {

	public static WaypointManager instance;

	public virtual void Awake() {
		instance = this;
	}

	// The waypoint flagged as start among all objects tagged "Waypoint"; null if there is none.
	public virtual GameObject GetStartWaypoint() {
		foreach (GameObject o in GameObject.FindGameObjectsWithTag("Waypoint")) {
			Waypoint wp = o.GetComponent(typeof(Waypoint)) as Waypoint;
			if (wp.startWaypoint) return o;
		}
		return null;
	}

	public virtual GameObject GetNextWaypoint(GameObject current) {
		Waypoint wp = current.GetComponent(typeof(Waypoint)) as Waypoint;
		return wp.nextWaypoint.gameObject;
	}

	public virtual void OnApplicationQuit() {
		instance = null;
	}

	public virtual void Main() {
	}
}
