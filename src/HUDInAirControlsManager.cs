using UnityEngine;

/// <summary>
/// In-air control hint, faded by Update toward a state rather than by coroutine.
/// </summary>
[System.Serializable]
public class HUDInAirControlsManager : MonoBehaviour
{
    // Private
    static HUDInAirControlsManager instance;
    float fadeInSpeed = 2f;
    float fadeOutSpeed = 1.2f;
    float destAlpha;
    FadeDirection fadeDirection = FadeDirection.OFF;
    float alpha;

    /// <summary>
    /// Done in Awake so the hint is hidden before any Start can call FadeIn.
    /// </summary>
    public virtual void Awake()
    {
        guiTexture.enabled = false;
        fadeDirection = FadeDirection.OFF;
        float a = alpha = (float)0;
        Color c = guiTexture.color;
        float t;
        c.a = t = a;
        Color w;
        guiTexture.color = w = c;
    }

    public virtual void FadeIn()
    {
        guiTexture.enabled = true;
        destAlpha = 1f;
        fadeDirection = FadeDirection.IN;
    }

    public virtual void FadeOut()
    {
        destAlpha = (float)0;
        fadeDirection = FadeDirection.OUT;
    }

    /// <summary>
    /// Hides at once, with no fade.
    /// </summary>
    public virtual void TurnOff()
    {
        guiTexture.enabled = false;
        float a = (float)0;
        Color c = guiTexture.color;
        float p;
        c.a = p = a;
        Color t;
        guiTexture.color = t = c;
    }

    /// <summary>
    /// Alpha is read back from the texture each frame, so the clamp below bounds its growth.
    /// </summary>
    public virtual void Update()
    {
        if (!guiTexture.enabled)
            return;
        alpha = guiTexture.color.a;
        FadeDirection a = fadeDirection;
        if (a == FadeDirection.IN)
            alpha += Time.deltaTime * fadeInSpeed;
        else if (a == FadeDirection.OUT)
        {
            // Fading out disables the texture when alpha reaches 0. From 0.4 at 1.2 per second,
            // that takes about a third of a second.
            alpha -= Time.deltaTime * fadeOutSpeed;
            if (!(alpha > (float)0))
            {
                guiTexture.enabled = false;
                fadeDirection = FadeDirection.OFF;
            }
        }
        // Displayed alpha never exceeds 0.4, whatever destAlpha holds.
        float c = Mathf.Clamp(alpha, (float)0, 0.4f);
        Color p = guiTexture.color;
        float w;
        p.a = w = c;
        Color x;
        guiTexture.color = x = p;
    }

    public static HUDInAirControlsManager GetInstance()
    {
        if (null == instance)
        {
            instance = (HUDInAirControlsManager)UnityEngine.Object.FindObjectOfType(typeof(HUDInAirControlsManager));
            if (null == instance)
                Debug.Log("Could not locate a HUDInAirControlsManager object. You have to have exactly one instance in the scene.");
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
