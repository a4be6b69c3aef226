/*
 * Shows the player's running lap time in two GUIText labels, a front and a shadow, which always
 * get the same string. Start makes both materials transparent. The FadeIn and FadeOut coroutines
 * ramp the alpha and switch text refreshing on and off. While refreshing is on, Update rebuilds
 * the text from the GameManager's race state at most once per nextUpdateInterval. GetInstance
 * finds and caches the scene's instance.
 */
using System;
using UnityEngine;

[Serializable]
public class HUDLaptimeManager : MonoBehaviour
{
    public static HUDLaptimeManager instance;
    public GUIText frontText;
    public GUIText shadowText;
    public Material frontMaterial;
    public Material shadowMaterial;
    public float fadeSpeed;
    /// <summary>
    /// These point to the same Material objects as frontMaterial and shadowMaterial, so changing
    /// alpha here changes those assigned materials themselves.
    /// </summary>
    private Material fadingFrontMaterial;
    private Material fadingShadowMaterial;
    private bool updateDisplay;
    private string displayText;
    private float nextUpdate;
    private float nextUpdateInterval;

    public HUDLaptimeManager()
    {
        fadeSpeed = 1f;
        displayText = string.Empty;
        nextUpdateInterval = 0.03f;
    }

    public virtual void Start()
    {
        fadingFrontMaterial = frontMaterial;
        fadingShadowMaterial = shadowMaterial;
        updateDisplay = false;
        var shadowColor = fadingShadowMaterial.color;
        shadowColor.a = 0;
        fadingShadowMaterial.color = shadowColor;
        var frontColor = fadingFrontMaterial.color;
        frontColor.a = 0;
        fadingFrontMaterial.color = frontColor;
    }

    public virtual System.Collections.IEnumerator FadeIn()
    {
        displayText = string.Empty;
        updateDisplay = true;
        nextUpdate = Time.time + nextUpdateInterval;
        while (fadingFrontMaterial.color.a < 1.0f)
        {
            var frontColor = fadingFrontMaterial.color;
            // Alpha rises by fadeSpeed per second: with fadeSpeed 1 and 0.02 s frames it goes 0,
            // 0.02, 0.04 and reaches 1 after about 50 frames, with the shadow copying the front
            // alpha at each step.
            frontColor.a = fadingFrontMaterial.color.a + (Time.deltaTime * fadeSpeed);
            fadingFrontMaterial.color = frontColor;
            var shadowColor = fadingShadowMaterial.color;
            shadowColor.a = fadingFrontMaterial.color.a;
            fadingShadowMaterial.color = shadowColor;
            yield return null;
        }
        var endColor = fadingFrontMaterial.color;
        endColor.a = 1.0f;
        fadingFrontMaterial.color = endColor;
    }

    public virtual System.Collections.IEnumerator FadeOut()
    {
        nextUpdate = Time.time + nextUpdateInterval;
        while (fadingFrontMaterial.color.a > 0)
        {
            var frontColor = fadingFrontMaterial.color;
            frontColor.a = fadingFrontMaterial.color.a - (Time.deltaTime * fadeSpeed);
            fadingFrontMaterial.color = frontColor;
            var shadowColor = fadingShadowMaterial.color;
            shadowColor.a = fadingFrontMaterial.color.a;
            fadingShadowMaterial.color = shadowColor;
            yield return null;
        }
        var endColor = fadingFrontMaterial.color;
        endColor.a = 0;
        fadingFrontMaterial.color = endColor;
        // Refreshing stops only once the label is fully transparent, so the time keeps ticking
        // while it fades.
        updateDisplay = false;
    }

    public virtual void Update()
    {
        if (!updateDisplay) return;
        if (Time.time > nextUpdate)
        {
            float time = 0;
            // While racing, the time is Time.time minus the car's lapTime, so lapTime is read as a
            // timestamp. After the finish it is the last entry of lapTimes, and in any other state
            // it is 0.
            if (GameManager.GetInstance().raceStatus == RaceStatus.STARTED) time = Time.time - GameManager.GetInstance().playerCarScript.lapTime;
            else if (GameManager.GetInstance().raceStatus == RaceStatus.FINISHED) time = (float) GameManager.GetInstance().playerCarScript.lapTimes[checked(GameManager.GetInstance().playerCarScript.lapTimes.length - 1)];
            displayText = "Lap Time " + GetTimeStringFormatted(time);
            frontText.text = displayText;
            shadowText.text = displayText;
            nextUpdate = Time.time + nextUpdateInterval;
        }
    }

    public virtual string GetTimeStringFormatted(float time)
    {
        // This formats with two decimals in the current culture, whose separator may be a dot or a
        // comma, and both become a colon: 63.456 gives "63.46", then "63:46".
        var returnStr = time.ToString("f2");
        returnStr = returnStr.Replace(",", ":");
        returnStr = returnStr.Replace(".", ":");
        return returnStr;
    }

    public static HUDLaptimeManager GetInstance()
    {
        // The lookup is lazy and cached. If no instance exists it logs and returns null, and the
        // next call searches again.
        if (null == instance)
        {
            instance = (HUDLaptimeManager) FindObjectOfType(typeof(HUDLaptimeManager));
            if (null == instance) Debug.Log("Could not locate a HUDLaptimeManager object. You have to have exactly one instance in the scene.");
        }
        return instance;
    }

    public virtual void OnApplicationQuit()
    {
        var shadowColor = fadingShadowMaterial.color;
        shadowColor.a = 0;
        fadingShadowMaterial.color = shadowColor;
        var frontColor = fadingFrontMaterial.color;
        frontColor.a = 0;
        fadingFrontMaterial.color = frontColor;
        instance = null;
    }

    public virtual void Main()
    {
    }
}
