/*
 * Displays the player's lap as "Lap n/total" on a front and shadow text pair whose materials fade
 * together. FadeIn turns refreshing on, and FadeOut turns it off once the text is transparent. In
 * between, Update polls the GameManager instance every 0.3 seconds for the player car's lap and
 * the lap count. Both fades are coroutines, and the single instance is reached through GetInstance
 * or the public static field.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class HUDLapsManager : MonoBehaviour
{
    // Public
    public static HUDLapsManager instance;
    /// <summary>
    /// GetInstance fills the public static field above on the first lookup, and other code can also
    /// read it directly.
    /// </summary>
    public GUIText frontText;
    public GUIText shadowText;
    public Material frontMaterial;
    public Material shadowMaterial;
    public float fadeSpeed = 1f;

    // Private
    Material fadingFrontMaterial;
    Material fadingShadowMaterial;
    bool updateDisplay;
    string displayText = string.Empty;
    int currentLap;
    float nextUpdate;
    float nextUpdateInterval = 0.3f;

    public virtual void Start()
    {
        fadingFrontMaterial = frontMaterial;
        fadingShadowMaterial = shadowMaterial;
        updateDisplay = false;
        Color shadowColor = fadingShadowMaterial.color;
        shadowColor.a = 0;
        fadingShadowMaterial.color = shadowColor;
        Color frontColor = fadingFrontMaterial.color;
        frontColor.a = 0;
        fadingFrontMaterial.color = frontColor;
    }

    public virtual IEnumerator FadeIn()
    {
        // Nothing is reset here. The first refresh comes nextUpdateInterval after the fade starts,
        // so the text keeps its previous value until then.
        updateDisplay = true;
        nextUpdate = Time.time + nextUpdateInterval;
        while (fadingFrontMaterial.color.a < 1f)
        {
            Color frontColor = fadingFrontMaterial.color;
            // Alpha rises by fadeSpeed per second of frame time, and the shadow copies the front
            // alpha. After the loop the front is pinned to exactly 1.
            frontColor.a = fadingFrontMaterial.color.a + Time.deltaTime * fadeSpeed;
            fadingFrontMaterial.color = frontColor;
            Color shadowColor = fadingShadowMaterial.color;
            shadowColor.a = fadingFrontMaterial.color.a;
            fadingShadowMaterial.color = shadowColor;
            yield return null;
        }
        Color endColor = fadingFrontMaterial.color;
        endColor.a = 1f;
        fadingFrontMaterial.color = endColor;
    }

    public virtual IEnumerator FadeOut()
    {
        nextUpdate = Time.time + nextUpdateInterval;
        while (fadingFrontMaterial.color.a > 0)
        {
            Color frontColor = fadingFrontMaterial.color;
            frontColor.a = fadingFrontMaterial.color.a - Time.deltaTime * fadeSpeed;
            fadingFrontMaterial.color = frontColor;
            Color shadowColor = fadingShadowMaterial.color;
            shadowColor.a = fadingFrontMaterial.color.a;
            fadingShadowMaterial.color = shadowColor;
            yield return null;
        }
        Color endColor = fadingFrontMaterial.color;
        endColor.a = 0;
        fadingFrontMaterial.color = endColor;
        // Refreshing stops only after the fade has finished, so the lap text stays current while
        // it fades.
        updateDisplay = false;
    }

    public virtual void Update()
    {
        if (!updateDisplay)
            return;
        if (Time.time <= nextUpdate)
            return;
        // The lap is clamped into 0..lapsToDrive. With lapsToDrive 3, a lap value of 4 shows "Lap
        // 3/3" and a negative value shows "Lap 0/3".
        currentLap = Mathf.Clamp(GameManager.GetInstance().playerCarScript.lap, 0, GameManager.GetInstance().lapsToDrive);
        displayText = "Lap " + currentLap + "/" + GameManager.GetInstance().lapsToDrive;
        frontText.text = shadowText.text = displayText;
        nextUpdate = Time.time + nextUpdateInterval;
    }

    public static HUDLapsManager GetInstance()
    {
        if (null == instance)
        {
            instance = (HUDLapsManager)UnityEngine.Object.FindObjectOfType(typeof(HUDLapsManager));
            if (null == instance)
                Debug.Log("Could not locate a HUDLapsManager object. You have to have exactly one instance in the scene.");
        }
        return instance;
    }

    /// <summary>
    /// Resets both materials to transparent and clears the static field so a later GetInstance
    /// searches the scene again.
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        Color shadowColor = fadingShadowMaterial.color;
        shadowColor.a = 0;
        fadingShadowMaterial.color = shadowColor;
        Color frontColor = fadingFrontMaterial.color;
        frontColor.a = 0;
        fadingFrontMaterial.color = frontColor;
        instance = null;
    }



    // Main
    public virtual void Main()
    {
    }
}
