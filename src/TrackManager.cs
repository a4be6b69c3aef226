/*
 * Stores cups of tracks as text and converts a scene's tagged track objects into that text and
 * back. Saving writes one line per object tagged with an entry of propsTags: the tag, a colon,
 * then ten '*'-separated numbers for position, rotation and scale, with waypoints appending their
 * own data. LoadTrackInternal parses these lines, instantiates prefabs under four grouping objects
 * and moves the existing respawn object. For race tracks it also links waypoints into loops by
 * waypointNumber and builds checkpoint poles. Loading never removes earlier objects, so PurgeTrack
 * has to run first to avoid duplicates.
 */
using System;
using System.Globalization;
using UnityEngine;
[Serializable]
public class Cup
{
    public string name;
    public bool unlocked;
    public Track[] cupTracks;


    public string overviewDisplayText;

    // AI Drivers get a faster race track each cup
    public float aiSpeedModifier;
    public int minWinRank;

    public Cup() { }
}

[Serializable]
public class Track
{
    public string name;
    public int unlockPrice;
    /// <summary>
    /// Newline-separated lines in the format written by ProcessSubObj and read by
    /// LoadTrackInternal.
    /// </summary>
    public string trackData;

    public bool unlocked;
    public bool won;
    public float bestLapTime;

    public int unlocksCar;
    public int unlocksTrack;
    public int unlocksCup;

    public Track() { }
}

[Serializable]
public class TrackDatabase : MonoBehaviour
{
    public Cup[] cupRaces;
    /// <summary>
    /// Uses the same text format as Track.trackData, but is loaded without waypoint linking or
    /// poles.
    /// </summary>
    public string freedriveTrack;

    public TrackDatabase() { }

    public virtual void Main()
    {
    }
}

[Serializable]
public class TrackManager : MonoBehaviour
{
    static TrackManager instance;

    public TrackDatabase trackDatabase;
    /// <summary>
    /// Index 0 is the waypoint prefab. Indices 1 to 5 are the sideways block, the three ramps and
    /// the direction hint plane, as chosen in LoadTrackInternal.
    /// </summary>
    public GameObject[] propPrefabs;
    /// <summary>
    /// AutoSetupWaypointPoles uses six entries: 0 for the two pieces on either side, 1 for the
    /// piece scaled to the waypoint's x scale, 2 on the start waypoint and 3 on other checkpoints,
    /// and 4 and 5 for the left and right outer pieces.
    /// </summary>
    public GameObject[] polePrefabs;
    /// <summary>
    /// AutoSetupWaypoints uses 0 for plain waypoints, 1 for checkpoints and 2 for the start
    /// waypoint.
    /// </summary>
    public Material[] materials;
    /// <summary>
    /// This order sets the order of lines in saved data, and the same list drives PurgeTrack and
    /// MoveTrackItemsByOffset. Because Respawn is included, the respawn point is saved and moved
    /// too.
    /// </summary>
    public static string[] propsTags = { "Waypoint", "Sideway Block", "Respawn", "Ramp 1", "Ramp 2", "Ramp 3", "Direction Hint Plane" };

    /// <summary>
    /// Only the first character of each separator is used when splitting.
    /// </summary>
    static string LINE_SEP = "\n";
    static string VALUE_SEP = "*";

    // Waypoints are destroyed immediately so that later lookups don't find them after the purge.
    public virtual void PurgeTrack()
    {
        GameObject[] wpts = GameObject.FindGameObjectsWithTag("Waypoint");
        foreach (GameObject subObj in wpts)
            DestroyImmediate(subObj);
        DestroyImmediate(GameObject.Find("_Waypoints"));

        // Pole roots carry the Checkpoint Pole tag set in AutoSetupWaypointPoles, so this removes
        // each pole set together with its children.
        GameObject[] pole_objects = GameObject.FindGameObjectsWithTag("Checkpoint Pole");
        foreach (GameObject subObj in pole_objects)
            SmartDestroy(subObj);

        GameObject[] prps;

        // Waypoint is also in propsTags, but those objects were already removed by the immediate
        // destroy above.
        foreach (String ptag in propsTags)
        {
            prps = GameObject.FindGameObjectsWithTag(ptag);
            foreach (GameObject subObj in prps)
            {
                if (subObj.tag != "Respawn")// The respawn object is an essential scene component and is only moved, never destroyed.
                    SmartDestroy(subObj);
            }
        }

        // Removes the grouping parents created by LoadTrackInternal.
        SmartDestroy(GameObject.Find("_Track Sideways Blocks"));
        SmartDestroy(GameObject.Find("_Other Track Props"));
        SmartDestroy(GameObject.Find("_None-Combine Track Props"));
    }

    public virtual void LoadFreedriveTrack()
    {
        LoadTrackInternal(trackDatabase.freedriveTrack, true);
    }

    // Load the selected track's data into the scene.
    public virtual void LoadTrack(int cup, int track)
    {
        // Indices are not range-checked, so an out-of-range cup or track throws.
        String data = trackDatabase.cupRaces[cup].cupTracks[track].trackData;
        LoadTrackInternal(data, false);
    }

    public virtual float GetAISpeedModifier(int cup)
    {
        return trackDatabase.cupRaces[cup].aiSpeedModifier;
    }

    public virtual void LoadTrackInternal(String data, bool freedrive)
    {
        // Four new parents group the loaded objects. A second load without PurgeTrack creates
        // another set with the same names.
        var waypoints = new GameObject("_Waypoints");
        var trackprops = new GameObject("_Track Sideways Blocks");
        var otherprops = new GameObject("_Other Track Props");
        var otherpropsNoCombine = new GameObject("_None-Combine Track Props");

        // Lines that match no known prefix, such as the empty piece after the last newline, are
        // ignored.
        foreach (String line in data.Split(LINE_SEP[0]))
        {
            if (line.StartsWith("Waypoint:"))
            {
                // 9 is the length of "Waypoint:". Reassigning data does not disturb the loop,
                // which iterates the array that was already split.
                data = line.Substring(9, line.Length-9);

                // c[0] to c[9] are position, rotation and scale. c[10] is the text after the tenth
                // '*', which is what Waypoint.GetData wrote.
                String[] c = data.Split(VALUE_SEP[0]);
                GameObject prop = (GameObject)Instantiate(propPrefabs[0], GetVectorFromString(c[0], c[1], c[2]), GetQuaternionFromString(c[3], c[4], c[5], c[6]));
                prop.transform.localScale = GetVectorFromString(c[7], c[8], c[9]);
                prop.transform.parent = waypoints.transform;
                // Waypoints are loaded with their renderer turned off.
                prop.renderer.enabled = false;

                Waypoint wp = prop.GetComponent(typeof(Waypoint)) as Waypoint;
                wp.SetData(c[10]);
                wp.ProcessData();
            }
            else if (line.StartsWith("Sideway Block:"))
                ProcessProp("Sideway Block:", 1, line, trackprops);
            else if (line.StartsWith("Ramp 1:"))
                ProcessProp("Ramp 1:", 2, line, otherprops);
            else if (line.StartsWith("Ramp 2:"))
                ProcessProp("Ramp 2:", 3, line, otherprops);
            else if (line.StartsWith("Ramp 3:"))
                ProcessProp("Ramp 3:", 4, line, otherprops);
            else if (line.StartsWith("Direction Hint Plane:"))
                ProcessProp("Direction Hint Plane:", 5, line, otherpropsNoCombine);
            else if (line.StartsWith("Respawn:"))
            {
                // 8 is the length of "Respawn:". Only position and rotation are applied and the
                // scale values are ignored; an object tagged Respawn must already exist.
                data = line.Substring(8, line.Length-8);
                String[] c = data.Split(VALUE_SEP[0]);
                GameObject respawn = GameObject.FindWithTag("Respawn");
                respawn.transform.position = GetVectorFromString(c[0], c[1], c[2]);
                respawn.transform.rotation = GetQuaternionFromString(c[3], c[4], c[5], c[6]);
            }
        }

        // Only these two groups get CombineChildren; waypoints and direction hint planes remain
        // separate objects.
        trackprops.AddComponent(typeof(CombineChildren));
        otherprops.AddComponent(typeof(CombineChildren));
        // Freedrive tracks get neither the waypoint loops nor the checkpoint poles.
        if (!freedrive)
        {
            AutoSetupWaypoints();
            AutoSetupWaypointPoles();
        }
    }

    public virtual void ProcessProp(String tag, int prefabIndex, String line, GameObject newParent)
    {
        // Strips the tag prefix. For example, "Ramp 1:1*2*3*0*0*0*1*1*1*1*" splits into eleven
        // parts, the last one empty and unused.
        String info = line.Substring(tag.Length, line.Length - tag.Length);
        String[] c = info.Split(VALUE_SEP[0]);
        GameObject prop = (GameObject)Instantiate(propPrefabs[prefabIndex], GetVectorFromString(c[0], c[1], c[2]), GetQuaternionFromString(c[3], c[4], c[5], c[6]));
        prop.transform.localScale = GetVectorFromString(c[7], c[8], c[9]);
        prop.transform.parent = newParent.transform;
    }

    // This is only needed if we have defined checkpoints.
    public virtual void AutoSetupWaypointPoles()
    {
        // Only waypoints flagged isCheckpoint get a pole set; all others are skipped.
        var wp = GameObject.FindGameObjectsWithTag("Waypoint");
        Vector3 pos = new Vector3();

        foreach (GameObject o in wp)
        {
            Waypoint script = o.GetComponent(typeof(Waypoint)) as Waypoint;
            if (script.isCheckpoint)
            {
                // The root is tagged so that PurgeTrack can find and remove the whole set.
                var pole = new GameObject(o.name + " Root");
                pole.transform.position = o.transform.position;
                pole.tag = "Checkpoint Pole";

                // TransformPoint maps the local offset through the waypoint's position, rotation
                // and scale. This places the two side pieces on opposite sides along its local x
                // axis.
                pos = o.transform.TransformPoint(Vector3.right * o.transform.localScale.z);
                GameObject polePart1 = (GameObject)Instantiate(polePrefabs[0], pos, o.transform.rotation);
                polePart1.transform.parent = pole.transform;

                pos = o.transform.TransformPoint(-Vector3.right * o.transform.localScale.z);
                GameObject polePart2 = (GameObject)Instantiate(polePrefabs[0], pos, o.transform.rotation);
                polePart2.transform.parent = pole.transform;

                // A correction is done here, and a small offset is added to the y-axis.
                pos = o.transform.TransformPoint(new Vector3(0, 0.53f, 0));
                GameObject polePart3 = (GameObject)Instantiate(polePrefabs[1], pos, o.transform.rotation);
                Vector3 polePart3Scale = polePart3.transform.localScale;
                // Copies the waypoint's x scale onto this piece, keeping the prefab's other scale
                // values.
                polePart3Scale.x = o.transform.localScale.x;
                polePart3.transform.localScale = polePart3Scale;
                polePart3.transform.parent = pole.transform;
                polePart3.AddComponent(typeof(BoxCollider));

                pos = o.transform.TransformPoint(new Vector3(0, 0.53f, -0.05f));
                GameObject polePart4 = null;
                // The start waypoint gets prefab 2; other checkpoints get prefab 3.
                if (script.startWaypoint)
                    polePart4 = (GameObject)Instantiate(polePrefabs[2], pos, o.transform.rotation);
                else
                    polePart4 = (GameObject)Instantiate(polePrefabs[3], pos, o.transform.rotation);
                polePart4.AddComponent(typeof(BoxCollider));
                polePart4.transform.parent = pole.transform;

                // The 0.3 height is added after TransformPoint, so it is in world units and
                // unaffected by the waypoint's rotation or scale. The local 0.02 offset pushes the
                // outer pieces further outward.
                pos = new Vector3(0, 0.3f, 0) + o.transform.TransformPoint(-Vector3.right * o.transform.localScale.z + new Vector3(-0.02f, 0, 0f));
                GameObject polePartLeft = (GameObject)Instantiate(polePrefabs[4], pos, o.transform.rotation);
                polePartLeft.transform.parent = pole.transform;

                pos = new Vector3(0, 0.3f, 0) + o.transform.TransformPoint(Vector3.right * o.transform.localScale.z + new Vector3(0.02f, 0, 0f));
                GameObject polePartRight = (GameObject)Instantiate(polePrefabs[5], pos, o.transform.rotation);
                polePartRight.transform.parent = pole.transform;

                // CombineChildren is added only after all six parts are parented.
                pole.AddComponent(typeof(CombineChildren));
            }
        }
    }

    public virtual void AutoSetupWaypoints()
    {
        Waypoint startWaypoint = null;
        Boolean foundStartWaypoint = false;
        int currentWaypoint = 0;

        GameObject[] wp = GameObject.FindGameObjectsWithTag("Waypoint");

        // Links are cleared first so that no references survive from an earlier setup.
        foreach (GameObject o in wp)
        {
            Waypoint script = o.GetComponent(typeof(Waypoint)) as Waypoint;
            script.nextCheckpoint = null;
            script.nextWaypoint = null;
        }

        foreach (GameObject o in wp)
        {
            Waypoint script = o.GetComponent(typeof(Waypoint)) as Waypoint;

            // If several waypoints are flagged as start, the last one found wins.
            if (script.startWaypoint == true)
            {
                startWaypoint = script;
                foundStartWaypoint = true;
                currentWaypoint = script.waypointNumber;
            }
        }

        Waypoint prev = startWaypoint;
        startWaypoint.name = "Waypoint 0 - Start";
        startWaypoint.gameObject.renderer.material = materials[2];

        int counter = 0;
        // Walks the waypoints in ascending waypointNumber from the start, renaming them in order.
        // For example, a start of 3 with others at 1, 5 and 8 gives 3 → 5 → 8, and waypoint 1,
        // numbered below the start, is never linked.
        Waypoint next = GetNextWaypoint(currentWaypoint);
        // The counter caps the walk at 100 links.
        while (next != null && counter < 100)
        {
            currentWaypoint = next.waypointNumber;
            next.name = "Waypoint " + (counter + 1);
            prev.nextWaypoint = next;

            if (next.isCheckpoint)
                next.gameObject.renderer.material = materials[1];
            else
                next.gameObject.renderer.material = materials[0];

            counter++;
            prev = next;
            next = GetNextWaypoint(currentWaypoint);
        }

        // The last waypoint reached links back to the start, closing the lap loop.
        prev.nextWaypoint = startWaypoint;
        prev = startWaypoint;
        currentWaypoint = startWaypoint.waypointNumber;
        counter = 0;
        // The checkpoint chain is walked the same way over checkpoints only. It begins at the
        // start waypoint, whether or not that is a checkpoint, and also closes back to it.
        next = GetNextCheckpoint(currentWaypoint);
        while (next != null && counter < 100)
        {
            currentWaypoint = next.waypointNumber;
            prev.nextCheckpoint = next;
            counter++;
            prev = next;
            next = GetNextCheckpoint(currentWaypoint);
        }

        prev.nextCheckpoint = startWaypoint;
    }

    public virtual void SaveTrack(int cup, int track)
    {
        String data = String.Empty;
        // Objects are written grouped by tag in propsTags order. The result replaces trackData on
        // the database component.
        foreach (String a in propsTags)
            data += ProcessSubObj(a);

        trackDatabase.cupRaces[cup].cupTracks[track].trackData = data;
    }

    public virtual void SaveFreedriveTrack()
    {
        String data = String.Empty;
        foreach (String a in propsTags)
            data += ProcessSubObj(a);

        trackDatabase.freedriveTrack = data;
    }

    public virtual string ProcessSubObj(String type)
    {
        String track = String.Empty;
        GameObject[] tmp = GameObject.FindGameObjectsWithTag(type);

        foreach (var obj in tmp)
        {
            track += type + ":";
            // Floats are formatted with the current culture; the Replace below turns any decimal
            // commas into points.
            track += obj.transform.position.x + VALUE_SEP;
            track += obj.transform.position.y + VALUE_SEP;
            track += obj.transform.position.z + VALUE_SEP;
            track += obj.transform.rotation.x + VALUE_SEP;
            track += obj.transform.rotation.y + VALUE_SEP;
            track += obj.transform.rotation.z + VALUE_SEP;
            track += obj.transform.rotation.w + VALUE_SEP;
            track += obj.transform.localScale.x + VALUE_SEP;
            track += obj.transform.localScale.y + VALUE_SEP;
            track += obj.transform.localScale.z + VALUE_SEP;
            track = track.Replace(",", ".");


            // Waypoint data follows the tenth '*', so LoadTrackInternal finds it in c[10].
            if (type == "Waypoint")
            {
                var wp = obj.GetComponent(typeof(Waypoint)) as Waypoint;
                track += wp.GetData();
            }

            // Every object ends with LINE_SEP, so the text ends in an empty line that loading
            // skips.
            track += LINE_SEP;
        }
        return track;
    }

    private Quaternion GetQuaternionFromString(String x, String y, String z, String w)
    {
        return new Quaternion(ConvertStringFloat(x), ConvertStringFloat(y), ConvertStringFloat(z), ConvertStringFloat(w));
    }

    private Vector3 GetVectorFromString(String x, String y, String z)
    {
        return new Vector3(ConvertStringFloat(x), ConvertStringFloat(y), ConvertStringFloat(z));
    }

    public virtual float ConvertStringFloat(String str)
    {
        // Track data may use a comma or a point as decimal separator ("0,232" vs. "0.232"),
        // so commas are replaced before parsing with the invariant culture.
        return float.Parse(str.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
    }

    public virtual Waypoint GetNextCheckpoint(int number)
    {
        // 99999 is the starting upper bound, so waypoint numbers at or above it are never
        // returned.
        int nextNumber = 99999;
        Waypoint nextWp = null;
        bool found = false;

        var wp = GameObject.FindGameObjectsWithTag("Waypoint");
        foreach (GameObject o in wp)
        {
            Waypoint script = o.GetComponent(typeof(Waypoint)) as Waypoint;
            // Keeps the smallest checkpoint number strictly greater than number. For example, from
            // 3 with checkpoints 2, 6 and 9 it returns 6, and from 9 it returns null.
            if (script.isCheckpoint && script.waypointNumber < nextNumber && script.waypointNumber > number)
            {
                nextNumber = script.waypointNumber;
                nextWp = script;
                found = true;
            }
        }
        return (found ? nextWp : null);
    }

    public virtual Waypoint GetNextWaypoint(int number)
    {
        int nextNumber = 99999;
        Waypoint nextWp = null;
        bool found = false;

        var wp = GameObject.FindGameObjectsWithTag("Waypoint");

        foreach (GameObject o in wp)
        {
            Waypoint script = o.GetComponent(typeof(Waypoint)) as Waypoint;
            // Same search without the checkpoint filter. Each call scans every waypoint, so a full
            // walk is quadratic in the number of waypoints.
            if (script.waypointNumber < nextNumber && script.waypointNumber > number)
            {
                nextNumber = script.waypointNumber;
                nextWp = script;
                found = true;
            }
        }
        return (found ? nextWp : null);
    }

    /// <summary>
    /// At runtime Destroy takes effect at the end of the frame, so the object can still be found by
    /// tag until then.
    /// </summary>
    public virtual void SmartDestroy(GameObject p)
    {
        // In the editor objects are destroyed immediately.
        if (Application.isEditor)
            DestroyImmediate(p);
        else
            Destroy(p);
    }

    /// <summary>
    /// Moves each object tagged with an entry of propsTags, including waypoints and the respawn
    /// point. Pole roots, tagged Checkpoint Pole, are not among them.
    /// </summary>
    public virtual void MoveTrackItemsByOffset(Vector3 offset)
    {
        GameObject[] prps;
        foreach (String trackObject in propsTags)
        {
            prps = GameObject.FindGameObjectsWithTag(trackObject);
            foreach (GameObject subObj in prps)
            {
                subObj.transform.position += offset;
            }
        }
    }

    /// <summary>
    /// Finds the scene's TrackManager on the first call and caches it. If none exists, it logs a
    /// message and returns null.
    /// </summary>
    public static TrackManager GetInstance()
    {
        if ((null == instance))
        {
            instance = (TrackManager)FindObjectOfType(typeof(TrackManager));
            if ((instance == null))
            {
                Debug.Log("Could not locate a TrackManager object. You have to have exactly one instance in the scene.");
            }
        }
        return instance;
    }

    // Make sure the instance isn't referenced anymore when the user quits, otherwise it will keep a
    // reference to an deactivated game object in the previous scene.
    public virtual void OnApplicationQuit()
    {
        instance = null;
    }

    public virtual void Main()
    {
    }
}
