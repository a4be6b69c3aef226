using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using UnityEngine;

/// <summary>
/// Short popup that sums crash cash earned in quick succession and fades out after displayTime.
/// </summary>
[Serializable]
public class HUDCrashCashMessageManager : MonoBehaviour
{
    public GUIText frontText;
    public GUIText shadowText;
    public Material frontMaterial;
    public Material shadowMaterial;
    public float fadeSpeed;
    public float fadeOutTime;
    public int cash;
    public float displayTime;
    public int currentAmount;

    // Private
    static HUDCrashCashMessageManager instance;
    Material fadingFrontMaterial;
    Material fadingShadowMaterial;
    float nextClearTime;

    /// <summary>
    /// Defaults are set in the constructor, and values set in the inspector override them.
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
        // Lets Update start fading right away, which is harmless since alpha starts at 0.
        fadeOutTime = Time.time;
        float a = (float)0;
        Color c = fadingShadowMaterial.color;
        float p;
        Color t;
        float w;
        c.a = w = a;
        Color x;
        fadingShadowMaterial.color = x = c;
        p = a;
        t = fadingFrontMaterial.color;
        float y;
        t.a = y = p;
        Color z;
        fadingFrontMaterial.color = z = t;
    }

    public virtual void FadeOut()
    {
        // Puts the fade-out time in the past so Update begins fading on the next frame.
        fadeOutTime = Time.time - 1;
    }

    /// <summary>
    /// Crashes within 2 seconds of the last one add to the shown amount. After that, the sum
    /// restarts from this amount. For example, 100 and then 50 one second later shows 150.
    /// </summary>
    public virtual void AddCrashCash(int amount)
    {
        if (!(Time.time <= nextClearTime))
            currentAmount = 0;
        currentAmount = checked(currentAmount + amount);
        frontText.text = shadowText.text = RuntimeServices.op_Addition(Globals.FormatPrice(currentAmount), " Crash Cash!");
        nextClearTime = Time.time + 2f;
        // Shows at full alpha for displayTime seconds before fading.
        fadeOutTime = Time.time + displayTime;
        float a = 1f;
        Color c = fadingShadowMaterial.color;
        float p;
        Color t;
        float x;
        c.a = x = a;
        Color y;
        fadingShadowMaterial.color = y = c;
        p = a;
        t = fadingFrontMaterial.color;
        float z;
        t.a = z = p;
        Color @as;
        fadingFrontMaterial.color = @as = t;
    }

    public virtual void Update()
    {
        // Past fadeOutTime, the front and shadow fade independently at the same rate.
        if (!(Time.time <= fadeOutTime))
        {
            float a = fadingFrontMaterial.color.a - Time.deltaTime * fadeSpeed;
            Color c = fadingFrontMaterial.color;
            float p;
            Color t;
            float x;
            c.a = x = a;
            Color y;
            fadingFrontMaterial.color = y = c;
            p = fadingShadowMaterial.color.a - Time.deltaTime * fadeSpeed;
            t = fadingShadowMaterial.color;
            float @as;
            t.a = @as = p;
            Color by;
            fadingShadowMaterial.color = by = t;
        }
        // Reassigned every frame so both texts keep using the fading materials.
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
        float a = (float)0;
        Color c = fadingShadowMaterial.color;
        float p;
        Color t;
        float w;
        c.a = w = a;
        Color x;
        fadingShadowMaterial.color = x = c;
        p = a;
        t = fadingFrontMaterial.color;
        float y;
        t.a = y = p;
        Color z;
        fadingFrontMaterial.color = z = t;
        instance = null;
    }

    // Main
    public virtual void Main()
    {
    }
}
