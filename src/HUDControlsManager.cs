/*
 * Fades the GUITexture on the same object in to half opacity and back out, and other code reaches
 * the single instance through GetInstance. Start hides it, FadeIn and FadeOut are coroutines that
 * must be started with StartCoroutine, and FadeOut ends by disabling the texture again.
 */
using System.Collections;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class HUDControlsManager : MonoBehaviour
{
    // Public
    public float fadeSpeed = 1f;

    // Private
    static HUDControlsManager instance;
    float destAlpha = 0.5f;

    public virtual void Start()
    {
        guiTexture.enabled = false;
    }

    public virtual IEnumerator FadeIn()
    {
        // After this half-second wait the alpha rises from zero at fadeSpeed per second. At the
        // default speed it reaches destAlpha 0.5 in about half a second, and the final step is
        // pinned to 0.5.
        yield return new WaitForSeconds(0.5f);
        guiTexture.enabled = true;
        Color startColor = guiTexture.color;
        startColor.a = 0;
        guiTexture.color = startColor;
        while (guiTexture.color.a < destAlpha)
        {
            Color fadeColor = guiTexture.color;
            fadeColor.a = guiTexture.color.a + Time.deltaTime * fadeSpeed;
            guiTexture.color = fadeColor;
            yield return null;
        }
        Color endColor = guiTexture.color;
        endColor.a = destAlpha;
        guiTexture.color = endColor;
    }

    public virtual IEnumerator FadeOut()
    {
        // Starts from destAlpha whatever the current alpha is.
        Color startColor = guiTexture.color;
        startColor.a = destAlpha;
        guiTexture.color = startColor;
        while (guiTexture.color.a > 0)
        {
            Color fadeColor = guiTexture.color;
            fadeColor.a = guiTexture.color.a - Time.deltaTime * fadeSpeed;
            guiTexture.color = fadeColor;
            yield return null;
        }
        Color endColor = guiTexture.color;
        endColor.a = 0;
        guiTexture.color = endColor;
        guiTexture.enabled = false;
    }

    public static HUDControlsManager GetInstance()
    {
        if (null == instance)
        {
            // Cached after the first find; when the component is absent this logs and returns
            // null.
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
