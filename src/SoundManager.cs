/*
 * Plays and stops the AudioSources found under this object at Start, by index, either at once or
 * after a delay. It also keeps a master volume in PlayerPrefs and applies it to the AudioListener.
 * GetInstance finds and caches the scene's single instance.
 */
using System;
using UnityEngine;
[Serializable]
public class SoundManager : MonoBehaviour
{
    static SoundManager instance;
    public AudioSource[] sounds;
    public int soundVolume = 100;
    // Use this for initialization
    public virtual void Start()
    {
        // Index order follows GetComponentsInChildren, which also includes this object's own
        // AudioSource. PlaySound and StopSound use these indices without range checks.
        sounds = (AudioSource[])new UnityScript.Lang.Array(new object[] { GetComponentsInChildren(typeof(AudioSource)) }).ToBuiltin(typeof(AudioSource));
        this.soundVolume = PlayerPrefs.GetInt("VOLUME", 100);
        // AudioListener.volume is global, so this 0–100 setting also scales the music; for
        // example, 50 halves everything.
        AudioListener.volume = this.soundVolume * 0.01f;
    }

    public virtual int GetSoundVolume()
    {
        return this.soundVolume;
    }

    public virtual void SetSoundVolume(int val)
    {
        int old = this.soundVolume;
        this.soundVolume = val;
        if (old != this.soundVolume)
        {
            PlayerPrefs.SetInt("VOLUME", this.soundVolume);
            AudioListener.volume = this.soundVolume * 0.01f;
        }
    }

    public virtual void PlaySound(int index)
    {
        sounds[index].Play();
    }

    /// <summary>
    /// Must be started with StartCoroutine; the sound plays after delay seconds.
    /// </summary>
    public virtual System.Collections.IEnumerator PlayDelayedSound(int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        sounds[index].Play();
        yield break;
    }

    public virtual void StopSound(int index)
    {
        sounds[index].Stop();
    }

    public static SoundManager GetInstance()
    {
        if ((null == instance))
        {
            instance = (SoundManager)FindObjectOfType(typeof(SoundManager));
            if ((null == instance))
            {
                Debug.Log("Could not locate a SoundManager object. You have to have exactly one instance in the scene.");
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
