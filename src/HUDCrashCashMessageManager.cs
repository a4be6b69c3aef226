/*
 * Pops up a crash cash message that sums amounts arriving close together, holds it at full
 * opacity, then fades it. AddCrashCash writes the summed text, makes both materials opaque, and
 * pushes back both the fade time and the summing window. Update lowers both alphas once Time.time
 * passes fadeOutTime and reassigns the materials to the texts every frame. Other code reaches the
 * single instance through GetInstance.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using UnityEngine;

[Serializable]
public class HUDCrashCashMessageManager : MonoBehaviour
{
    public GUIText frontText;
    public GUIText shadowText;
    public Material frontMaterial;
    public Material shadowMaterial;
    public float fadeSpeed;
    /// <summary>
    /// Time after which Update fades. Moving it forward holds the message, and setting it in the
    /// past starts the fade.
    /// </summary>
    public float fadeOutTime;
    public int cash;
    public float displayTime;
    public int currentAmount;

    // Private
    static HUDCrashCashMessageManager instance;
    Material fadingFrontMaterial;
    Material fadingShadowMaterial;
    /// <summary>
    /// End of the window in which a new amount adds to currentAmount instead of replacing it.
    /// </summary>
    float nextClearTime;

    /// <summary>
    /// Defaults set in the constructor; serialized inspector values are applied afterwards and take
    /// precedence.
    /// </summary>
    public HUDCrashCashMessageManager()
    {
        fadeSpeed = 1f;
        displayTime = 1.3f;
    }

    public virtual void Start()
    {
        currentAmount = 0;
        fadingFrontMaterial = frontMaterial;
        fadingShadowMaterial = shadowMaterial;
        // Fading begins at once, which shows nothing because both alphas start at 0.
        fadeOutTime = Time.time;
        Color shadowColor = fadingShadowMaterial.color;
        shadowColor.a = 0;
        fadingShadowMaterial.color = shadowColor;
        Color frontColor = fadingFrontMaterial.color;
        frontColor.a = 0;
        fadingFrontMaterial.color = frontColor;
    }

    public virtual void FadeOut()
    {
        // Moves the fade time into the past so Update begins fading on the next frame.
        fadeOutTime = Time.time - 1;
    }

    public virtual void AddCrashCash(int amount)
    {
        // Amounts within two seconds of the previous one are summed. For example, 50 at t=10 and
        // 30 at t=11 show 80, while 20 at t=13.5 starts over at 20.
        if (Time.time > nextClearTime)
            currentAmount = 0;
        currentAmount = checked(currentAmount + amount);
        frontText.text = shadowText.text = Globals.FormatPrice(currentAmount) + " Crash Cash!";
        nextClearTime = Time.time + 2f;
        // The text stays opaque for displayTime seconds after the latest amount (1.3 by default),
        // then fades at fadeSpeed per second.
        fadeOutTime = Time.time + displayTime;
        Color shadowColor = fadingShadowMaterial.color;
        shadowColor.a = 1f;
        fadingShadowMaterial.color = shadowColor;
        Color frontColor = fadingFrontMaterial.color;
        frontColor.a = 1f;
        fadingFrontMaterial.color = frontColor;
    }

    public virtual void Update()
    {
        if (Time.time > fadeOutTime)
        {
            Color frontColor = fadingFrontMaterial.color;
            // Front and shadow fall at the same rate; no floor is applied here, and AddCrashCash
            // sets both back to 1.
            frontColor.a = fadingFrontMaterial.color.a - Time.deltaTime * fadeSpeed;
            fadingFrontMaterial.color = frontColor;
            Color shadowColor = fadingShadowMaterial.color;
            shadowColor.a = fadingShadowMaterial.color.a - Time.deltaTime * fadeSpeed;
            fadingShadowMaterial.color = shadowColor;
        }
        frontText.material = fadingFrontMaterial;
        shadowText.material = fadingShadowMaterial;
    }

    public static HUDCrashCashMessageManager GetInstance()
    {
        if (null == instance)
        {
            instance = (HUDCrashCashMessageManager)UnityEngine.Object.FindObjectOfType(typeof(HUDCrashCashMessageManager));
            if (null == instance)
                Debug.Log("Could not locate a HUDCrashCashMessageManager object. You have to have exactly one instance in the scene.");
        }
        return instance;
    }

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
