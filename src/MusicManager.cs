/*
 * Keeps one persistent music player that fills a clip array from a downloaded asset bundle. While
 * playback is allowed, it starts a randomly chosen clip each time the AudioSource falls silent.
 * StartDownload must run as a coroutine, and it puts three bundle clips into slots 1 to 3. Slot 0
 * holds the intro clip that PlayIntro plays. Update drives playback every frame, while Play, Stop
 * and PlayRandomSong only change playbackAllowed, which Update reads. The music volume is an
 * integer kept in PlayerPrefs and scaled by 0.01 onto the AudioSource.
 */
using System;
using UnityEngine;
[Serializable]
[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// Cached by GetInstance and cleared in OnApplicationQuit.
    /// </summary>
    static MusicManager instance;
    private string pathPrefix = "http://www.offroadgames.example/games/4x4Offroad/";
    /// <summary>
    /// Slot 0 holds the intro clip and StartDownload writes slots 1 to 3, so the array needs at
    /// least four entries. PickRandomSong skips null slots but does consider slot 0.
    /// </summary>
    public AudioClip[] downloadedClips;
    /// <summary>
    /// Indices into downloadedClips already picked in the current cycle. PickRandomSong clears it
    /// once every non-null clip has been played.
    /// </summary>
    private UnityScript.Lang.Array playedSongs = new UnityScript.Lang.Array();
    bool debugMode;
    public bool allTracksDownloaded;
    public bool EnabledTrackDownloading;

    // Download during the game.
    public WWW download;
    public String url = "4x4OffroadMusic.unity3d";
    public AssetBundle assetBundle;



    //Debugging-GUI
    public GUIText debugGui;
    public bool playbackAllowed = true;

    public int musicVolume = 100;
    /// <summary>
    /// Time.time of the last frame in which the AudioSource was playing. Update starts the next
    /// clip 0.4 seconds after it.
    /// </summary>
    public float nextMusicStartTime = 0.0f;

    

    // If this script is placed in a scene that will be loaded it will allow
    // all the data changes to this object to be persisted into the next scene
    public virtual void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    /// <summary>
    /// Does nothing unless EnabledTrackDownloading is set. The clips only become available after
    /// the coroutine has run past the download.
    /// </summary>
    public virtual System.Collections.IEnumerator StartDownload()
    {
        Debug.Log("MusicManager Start Download start.");

        if (EnabledTrackDownloading)
        {
            // An IndexOf of 0 means url begins with one of these schemes, so it is used exactly as
            // given.
            if (url.IndexOf("file://") == 0 || url.IndexOf("http://") == 0)
            {
                download = new WWW(url);
            }

            // On the web player pathPrefix is replaced by the data path, so a relative url is
            // fetched next to the player; elsewhere it is read beside the data folder.
            else if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                pathPrefix = Application.dataPath + "/";
                download = new WWW(pathPrefix + url);
            }
            else
            {
                // Outside the web player the bundle is read from the folder one level above the
                // data path.
                download = new WWW("file://" + Application.dataPath + "/../" + url);
            }

            // Suspends the coroutine until the WWW request has finished, whether it succeeded or
            // not.
            yield return download;

            string[] assetsToLoad = { "fields_of_metal_full", "meat_burglar_full", "stinkbug_full" };
            assetBundle = this.download.assetBundle;
            if (assetBundle != null)
            {
                for (int i = 0; i < assetsToLoad.Length; i++)
                {
                    // Each clip is loaded asynchronously and polled once per frame. Clip i lands
                    // in slot i + 1, so slot 0 stays free for the intro.
                    AssetBundleRequest asyncRequest = assetBundle.LoadAsync(assetsToLoad[i], typeof(AudioClip));
                    while (!asyncRequest.isDone)
                        yield return "";
                    downloadedClips[i + 1] = (AudioClip)asyncRequest.asset;
                }
            }
            else
            {
                Debug.Log("Couldnt load resource " + this.download.url);
            }

            Debug.Log("MusicManager Start Download finished.");

            yield return "";
        }
    }

    // Use this for initialization
    public virtual void Start()
    {
        // Lowers the priority of asynchronous loading, which includes the LoadAsync calls in
        // StartDownload.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        this.musicVolume = PlayerPrefs.GetInt("MUSIC_VOLUME", 100);
        // Maps the stored 0–100 value onto AudioSource volume; for example, 75 becomes 0.75.
        audio.volume = this.musicVolume * 0.01f;

        this.allTracksDownloaded = false;
    }

    public virtual int GetMusicVolume()
    {
        return this.musicVolume;
    }

    /// <summary>
    /// PlayerPrefs and the AudioSource are written only when the value actually changes. The value
    /// is not range-checked here.
    /// </summary>
    public virtual void SetMusicVolume(int val)
    {
        int old = this.musicVolume;
        this.musicVolume = val;
        if (old != this.musicVolume)
        {
            PlayerPrefs.SetInt("MUSIC_VOLUME", this.musicVolume);
            audio.volume = this.musicVolume * 0.01f;
        }
    }

    // Returns null if there are no (more) unplayed songs
    public virtual AudioClip PickRandomSong()
    {
        // At first get all clips that are not null
        UnityScript.Lang.Array notPlayedSongList = new UnityScript.Lang.Array();
        int i = 0;
        while (i < downloadedClips.Length)
        {
            if ((downloadedClips[i] != null))
            {
                notPlayedSongList.Add(i);
            }
            ++i;
        }

        // Then remove
        if ((notPlayedSongList.length == 0))
        {
            return null;
        }
        else
        {
            // When every available clip has been played, the history is reset and a new cycle
            // begins. For example, with slots 0 to 3 filled and all four played, playedSongs is
            // cleared and all four become candidates again.
            if ((notPlayedSongList.length == playedSongs.length))
            {
                playedSongs.Clear();
            }

            i = 0;
            while (i < playedSongs.length)
            {
                // Remove deletes by value, so each played index leaves the candidate list. For
                // example, candidates 0, 1, 2, 3 with history 0, 2 leave 1 and 3.
                notPlayedSongList.Remove(playedSongs[i]);
                ++i;
            }

            if ((notPlayedSongList.length == 0))
            {
                return null;
            }

            // The integer overload of Random.Range excludes its upper bound, so any remaining
            // position can be drawn. The chosen index is recorded before the clip is returned.
            int index = System.Convert.ToInt32(notPlayedSongList[UnityEngine.Random.Range(0, notPlayedSongList.length)]);
            playedSongs.Add(index);
            return downloadedClips[index];
        }
    }
    // Update is called once per frame

    public virtual void Update()
    {
        // The skip button is handled even while playback is disallowed, because PlayRandomSong
        // turns playback back on afterwards.
        if ((Input.GetButtonDown("Next Music Track")))
        {
            StartCoroutine(PlayRandomSong());
            return;
        }
        // Disallowed playback does not stop the current clip. It only keeps a next clip from
        // starting and stops nextMusicStartTime from being updated.
        if (!playbackAllowed)
        {
            return;
        }
        if ((!audio.isPlaying))
        {
            // The 0.4 s gap after the last playing frame spaces tracks apart. After a skip at
            // about t = 10.0, the next clip starts near t = 10.4, once the 0.3 s pause in
            // PlayRandomSong has re-enabled playback.
            if ((Time.time > (nextMusicStartTime + 0.4f)))
            {
                AudioClip clip = PickRandomSong();
                audio.clip = clip;
                if (debugMode)
                {
                    Debug.Log(((("Playing now song " + clip.name) + " with length ") + clip.length));
                }

                audio.Play();
            }
        }
        else
        {
            nextMusicStartTime = Time.time;
        }
    }

    public virtual void Play()
    {
        playbackAllowed = true;
    }

    /// <summary>
    /// Plays slot 0 directly without going through PickRandomSong. It re-enables automatic playback
    /// so a random clip follows once the intro ends.
    /// </summary>
    public virtual void PlayIntro()
    {
        audio.clip = downloadedClips[0];
        audio.Play();
        playbackAllowed = true;
    }

    /// <summary>
    /// Only blocks automatic playback; a clip that is already playing runs to its end.
    /// </summary>
    public virtual void Stop()
    {
        playbackAllowed = false;
    }

    /// <summary>
    /// Used by the skip button. Stopping the source and holding playbackAllowed false for 0.3 s
    /// keeps Update from restarting playback in the same moment.
    /// </summary>
    public virtual System.Collections.IEnumerator PlayRandomSong()
    {
        this.playbackAllowed = false;
        audio.Stop();
        yield return new WaitForSeconds(0.3f);
        this.playbackAllowed = true;
        yield break;
    }

    /// <summary>
    /// Finds the scene's MusicManager on the first call and caches it. If none exists, it logs a
    /// message and returns null.
    /// </summary>
    public static MusicManager GetInstance()
    {
        if ((null == instance))
        {
            instance = (MusicManager)FindObjectOfType(typeof(MusicManager));
            if ((null == instance))
            {
                Debug.Log("Could not locate a MusicManager object. You have to have exactly one instance in the scene.");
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
