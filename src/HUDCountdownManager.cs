/*
 * Shows the countdown images. Each call to Countdown puts countdownTextures[step] on the
 * GUITexture at full alpha, and Update fades it at fadeSpeed per second while the texture is
 * enabled. Step 3 enables the texture and step 0 hides it 1.9 seconds later, so callers are
 * expected to go from 3 down to 0. Any other step value does nothing.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class HUDCountdownManager : MonoBehaviour
{
    public float fadeSpeed = 1f;

    /// <summary>
    /// Indexed by step, so it needs at least four entries to cover steps 0 to 3.
    /// </summary>
    public Texture[] countdownTextures;

    // Private
    static HUDCountdownManager instance;

    public virtual void Start()
    {
        guiTexture.enabled = false;
    }

    /// <summary>
    /// Only step 0 yields, so for the other steps the coroutine finishes on its first run.
    /// </summary>
    public virtual IEnumerator Countdown(int step)
    {
        if (step == 3)
        {
            guiTexture.enabled = true;
            FadeOut(step);
        }
        else if (step == 2)
            FadeOut(step);
        else if (step == 1)
            FadeOut(step);
        else if (step == 0)
        {
            FadeOut(step);
            yield return new WaitForSeconds(1.9f);
            guiTexture.enabled = false;
        }
    }

    public virtual void Update()
    {
        if (!guiTexture.enabled)
            return;
        // The alpha can end slightly below zero, e.g. 0.01 minus 0.02, and after that this branch
        // stops changing it.
        if (guiTexture.color.a > 0)
        {
            Color fadeColor = guiTexture.color;
            fadeColor.a = guiTexture.color.a - Time.deltaTime * fadeSpeed;
            guiTexture.color = fadeColor;
        }
    }

    /// <summary>
    /// Swaps in the image for the step and resets alpha to 1; the fading itself happens in Update.
    /// </summary>
    public virtual void FadeOut(int step)
    {
        guiTexture.texture = countdownTextures[step];
        Color stepColor = guiTexture.color;
        stepColor.a = 1;
        guiTexture.color = stepColor;
    }

    public static HUDCountdownManager GetInstance()
    {
        if (null == instance)
        {
            instance = (HUDCountdownManager)UnityEngine.Object.FindObjectOfType(typeof(HUDCountdownManager));
            if (null == instance)
                Debug.Log("Could not locate a HUDCountdownManager object. You have to have exactly one instance in the scene.");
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
