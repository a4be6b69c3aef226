/*
 * Shows a hint texture at no more than 0.4 alpha, with fade in and fade out running at different
 * speeds. FadeIn and FadeOut only set the direction, and Update ramps the alpha each frame while
 * the GUITexture is enabled. A finished fade out disables the texture. TurnOff hides it at once,
 * and Awake starts it hidden.
 */
using UnityEngine;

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

    public virtual void Awake()
    {
        guiTexture.enabled = false;
        fadeDirection = FadeDirection.OFF;
        alpha = 0;
        Color hiddenColor = guiTexture.color;
        hiddenColor.a = 0;
        guiTexture.color = hiddenColor;
    }

    public virtual void FadeIn()
    {
        guiTexture.enabled = true;
        destAlpha = 1f;
        fadeDirection = FadeDirection.IN;
    }

    public virtual void FadeOut()
    {
        destAlpha = 0;
        fadeDirection = FadeDirection.OUT;
    }

    /// <summary>
    /// Hides at once without changing fadeDirection. Update then does nothing until FadeIn enables
    /// the texture again.
    /// </summary>
    public virtual void TurnOff()
    {
        guiTexture.enabled = false;
        Color hiddenColor = guiTexture.color;
        hiddenColor.a = 0;
        guiTexture.color = hiddenColor;
    }

    public virtual void Update()
    {
        if (!guiTexture.enabled)
            return;
        // Read back from the texture, which was clamped last frame, so during a fade in it holds
        // at 0.4 instead of climbing further.
        alpha = guiTexture.color.a;
        // From 0, fading in at 2 per second reaches 0.4 in 0.2 s. From 0.4, fading out at 1.2 per
        // second takes about 0.33 s.
        if (fadeDirection == FadeDirection.IN)
            alpha += Time.deltaTime * fadeInSpeed;
        else if (fadeDirection == FadeDirection.OUT)
        {
            alpha -= Time.deltaTime * fadeOutSpeed;
            if (alpha <= 0)
            {
                // Once disabled, Update returns early until FadeIn enables the texture again.
                guiTexture.enabled = false;
                fadeDirection = FadeDirection.OFF;
            }
        }
        Color fadeColor = guiTexture.color;
        fadeColor.a = Mathf.Clamp(alpha, 0, 0.4f);
        guiTexture.color = fadeColor;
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
