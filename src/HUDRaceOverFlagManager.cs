/*
 * Fades the GUITexture on this object in and out as a faint overlay whose alpha ends at
 * targetAlpha, 0.22. Start hides it. The FadeIn and FadeOut coroutines enable and disable the
 * texture around their alpha ramps. GetInstance finds and caches the scene's instance.
 */
using System;
using UnityEngine;

[Serializable]
public class HUDRaceOverFlagManager : MonoBehaviour
{
    private static HUDRaceOverFlagManager instance;
    private float fadeInSpeed;
    private float fadeOutSpeed;
    private float targetAlpha;

    public HUDRaceOverFlagManager()
    {
        fadeInSpeed = 0.4f;
        fadeOutSpeed = 0.4f;
        targetAlpha = 0.22f;
    }

    public virtual void Start()
    {
        guiTexture.enabled = false;
    }

    public virtual System.Collections.IEnumerator FadeIn()
    {
        // The texture appears only after a half-second wait.
        yield return new WaitForSeconds(0.5f);
        guiTexture.enabled = true;
        var startColor = guiTexture.color;
        startColor.a = 0;
        guiTexture.color = startColor;
        while (guiTexture.color.a < targetAlpha)
        {
            var fadeColor = guiTexture.color;
            // At 0.4 per second, the climb to 0.22 takes about 0.55 s. The last step can
            // overshoot, so the alpha is then set to exactly 0.22.
            fadeColor.a = (guiTexture.color.a + (Time.deltaTime * fadeInSpeed));
            guiTexture.color = fadeColor;
            yield return null;
        }
        var endColor = guiTexture.color;
        endColor.a = targetAlpha;
        guiTexture.color = endColor;
    }

    public virtual System.Collections.IEnumerator FadeOut()
    {
        var startColor = guiTexture.color;
        // FadeOut always starts from targetAlpha, even if FadeIn is still running, and it hides
        // the texture once alpha reaches 0.
        startColor.a = targetAlpha;
        guiTexture.color = startColor;
        while (guiTexture.color.a > 0)
        {
            var fadeColor = guiTexture.color;
            fadeColor.a = (guiTexture.color.a - (Time.deltaTime * fadeOutSpeed));
            guiTexture.color = fadeColor;
            yield return null;
        }
        var endColor = guiTexture.color;
        endColor.a = 0;
        guiTexture.color = endColor;
        guiTexture.enabled = false;
    }

    public static HUDRaceOverFlagManager GetInstance()
    {
        if (null == instance)
        {
            instance = (HUDRaceOverFlagManager) FindObjectOfType(typeof(HUDRaceOverFlagManager));
            if (null == instance) Debug.Log("Could not locate a HUDRaceOverFlagManager object. You have to have exactly one instance in the scene.");
        }
        return instance;
    }

    public virtual void OnApplicationQuit()
    {
        guiTexture.enabled = false;
        instance = null;
    }

    public virtual void Main()
    {
    }
}
