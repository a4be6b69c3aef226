using System.Collections;
using Boo.Lang;
using UnityEngine;

/// <summary>
/// Control-hint texture that fades up to half opacity and back out. It starts hidden.
/// </summary>
[System.Serializable]
public class HUDControlsManager : MonoBehaviour
{
    // Public
    public float fadeSpeed = 1f;

    // Private
    static HUDControlsManager instance;
    /// <summary>
    /// Target opacity for the hint. The fade never goes above this value.
    /// </summary>
    float destAlpha = 0.5f;

    public virtual void Start()
    {
        guiTexture.enabled = false;
    }

    /// <summary>
    /// Coroutine. The hint appears half a second after the call, starting from alpha 0.
    /// </summary>
    public virtual IEnumerator FadeIn()
    {
        yield return new WaitForSeconds(0.5f);
        guiTexture.enabled = true;
        float y;
        float a = y = (float)0;
        Color z;
        Color c = z = guiTexture.color;
        float @as;
        c.a = @as = a;
        Color by;
        guiTexture.color = by = c;
        float @if;
        Color @in;
        float @is;
        Color on;
        // Alpha rises by deltaTime * fadeSpeed each frame. Reaching 0.5 takes about half a second
        // at speed 1.
        while (guiTexture.color.a < destAlpha)
        {
            float p = @if = guiTexture.color.a + Time.deltaTime * fadeSpeed;
            Color t = @in = guiTexture.color;
            t.a = @is = p;
            guiTexture.color = on = t;
            yield return null;
        }
        // Snaps to exactly destAlpha, since the last step may overshoot it.
        float rn;
        float w = rn = destAlpha;
        Color ro;
        Color x = ro = guiTexture.color;
        float rp;
        x.a = rp = w;
        Color rq;
        guiTexture.color = rq = x;
    }

    /// <summary>
    /// Always starts from destAlpha, whatever the current alpha is.
    /// </summary>
    public virtual IEnumerator FadeOut()
    {
        float y;
        float a = y = destAlpha;
        Color z;
        Color c = z = guiTexture.color;
        float @as;
        c.a = @as = a;
        Color by;
        guiTexture.color = by = c;
        float @if;
        Color @in;
        float @is;
        Color on;
        while (guiTexture.color.a > 0)
        {
            float p = @if = guiTexture.color.a - Time.deltaTime * fadeSpeed;
            Color t = @in = guiTexture.color;
            t.a = @is = p;
            guiTexture.color = on = t;
            yield return null;
        }
        int rn;
        int w = rn = 0;
        Color ro;
        Color x = ro = guiTexture.color;
        float rp;
        x.a = rp = w;
        Color rq;
        guiTexture.color = rq = x;
        // Disabled once transparent, so a hidden hint skips rendering.
        guiTexture.enabled = false;
    }

    public static HUDControlsManager GetInstance()
    {
        if (null == instance)
        {
            instance = (HUDControlsManager)UnityEngine.Object.FindObjectOfType(typeof(HUDControlsManager));
            if (null == instance)
                Debug.Log("Could not locate a HUDControlsManager object. You have to have exactly one instance in the scene.");
        }
        return instance;
    }

    public virtual void OnApplicationQuit()
    {
        guiTexture.enabled = false;
        instance = null;
    }



    // Main
    public virtual void Main()
    {
    }
}
