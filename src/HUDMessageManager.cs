/*
 * Shows one HUD message at a time in a front and a shadow GUIText. AddMessage sets both texts,
 * makes both materials fully opaque and records when fading should begin. Once that time has
 * passed, Update lowers both alphas by fadeSpeed per second, and it reassigns the materials to the
 * texts every frame. FadeOut moves the fade start to the present.
 */
using System;
using UnityEngine;

[Serializable]
public class HUDMessageManager : MonoBehaviour
{
    private static HUDMessageManager instance;
    public GUIText frontText;
    public GUIText shadowText;
    public Material frontMaterial;
    public Material shadowMaterial;
    public float fadeSpeed;
    public float fadeOutTime;
    private Material fadingFrontMaterial;
    private Material fadingShadowMaterial;

    public HUDMessageManager()
    {
        fadeSpeed = 1f;
    }

    public virtual void Start()
    {
        fadingFrontMaterial = frontMaterial;
        fadingShadowMaterial = shadowMaterial;
        // With the fade start set to now, Update's decrement is already active from the first
        // frame, before any message exists.
        fadeOutTime = Time.time;
        var shadowColor = fadingShadowMaterial.color;
        shadowColor.a = 0;
        fadingShadowMaterial.color = shadowColor;
        var frontColor = fadingFrontMaterial.color;
        frontColor.a = 0;
        fadingFrontMaterial.color = frontColor;
    }

    public virtual void AddMessageQuickDisplay(string msg)
    {
        // Quick messages stay opaque for 0.9 s. With fadeSpeed 1 they are then gone about one
        // second later.
        AddMessage(msg, 0.9f);
    }

    public virtual void AddMessage(string msg, float displayTime)
    {
        frontText.text = msg;
        shadowText.text = msg;
        fadeOutTime = Time.time + displayTime;
        var shadowColor = fadingShadowMaterial.color;
        shadowColor.a = 1f;
        fadingShadowMaterial.color = shadowColor;
        var frontColor = fadingFrontMaterial.color;
        frontColor.a = 1f;
        fadingFrontMaterial.color = frontColor;
    }

    public virtual void FadeOut()
    {
        fadeOutTime = Time.time;
    }

    public virtual void Update()
    {
        if (Time.time > fadeOutTime)
        {
            var frontColor = fadingFrontMaterial.color;
            // The decrement has no lower bound, so alpha keeps falling below zero until a new
            // message arrives. AddMessage then sets it straight back to 1.
            frontColor.a = (fadingFrontMaterial.color.a - (Time.deltaTime * fadeSpeed));
            fadingFrontMaterial.color = frontColor;
            var shadowColor = fadingShadowMaterial.color;
            shadowColor.a = (fadingShadowMaterial.color.a - (Time.deltaTime * fadeSpeed));
            fadingShadowMaterial.color = shadowColor;
        }
        frontText.material = fadingFrontMaterial;
        shadowText.material = fadingShadowMaterial;
    }

    public static HUDMessageManager GetInstance()
    {
        if (null == instance)
        {
            // The lookup is lazy and cached in the private static field. If the scene has no
            // instance, it logs and returns null.
            instance = (HUDMessageManager) FindObjectOfType(typeof(HUDMessageManager));
            if (null == instance) Debug.Log("Could not locate a HUDMessageManager object. You have to have exactly one instance in the scene.");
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
