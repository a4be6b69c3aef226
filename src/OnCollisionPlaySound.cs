/*
 * Plays this object's AudioSource when something on layer 9 hits it with a relative speed above
 * 0.6, at most once every 0.3 seconds. Pitch is randomised, and harder hits play louder.
 */
using System;
using UnityEngine;

[Serializable]
public class OnCollisionPlaySound : MonoBehaviour
{
    private float nextColIntervalTime = 0.3f;
    private float nextAllowedCollisionTime = 0.0f;

    public virtual void OnCollisionEnter(Collision collision)
    {
        float relativeVelocityLength = collision.relativeVelocity.magnitude;
        if (collision.gameObject.layer == 9 
            && relativeVelocityLength > 0.6f && Time.time > nextAllowedCollisionTime)
        {
            audio.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
            float volumeModifier = relativeVelocityLength * 0.05f;
            // A relative speed of 4 gives 0.7 + 0.2 = 0.9; speeds of 6 or more reach the 1.0
            // clamp.
            audio.volume = Mathf.Clamp(0.7f + volumeModifier, 0, 1.0f);
            audio.Play();
            nextAllowedCollisionTime = Time.time + nextColIntervalTime;
        }
    }

    public virtual void Main()
    {
    }
}
