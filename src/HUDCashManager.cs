/*
 * Tracks the race money earned by the player and shows the running total on a front and shadow
 * text pair whose materials fade together. Other code reaches the single scene instance through
 * GetInstance, calls the Add and Set methods as money comes in, and reads the subtotals and
 * GetTotalCash afterwards. FadeIn zeroes every counter and starts the display, so it has to run
 * before a race's earnings are added. Update then rewrites the text at most every half second
 * until FadeOut completes. Rank cash is kept apart from cash and joins it only in GetTotalCash.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;

[Serializable]
public class HUDCashManager : MonoBehaviour
{
    public GUIText frontText;
    public GUIText shadowText;
    public Material frontMaterial;
    public Material shadowMaterial;
    public float fadeSpeed = 1f;

    // Private
    static HUDCashManager instance;
    /// <summary>
    /// Start sets these to the inspector Material objects themselves, not copies, so the alpha
    /// changes below act on those materials directly.
    /// </summary>
    Material fadingFrontMaterial;
    Material fadingShadowMaterial;
    /// <summary>
    /// Gates Update: FadeIn sets it, and it is cleared only once FadeOut reaches zero alpha.
    /// </summary>
    bool updateDisplay;
    string message = string.Empty;
    float nextUpdate;
    float nextUpdateInterval = 0.5f;

    int cash;

    int crashCash;
    int crashes;
    int bestLapCash;
    int bestLaps;
    int airtimeCash;
    int rankCash;

    float airtime;

    float nextClearTime;

    string result = string.Empty;

    int counter;

    public bool test;

    public virtual void Dump()
    {
        Debug.Log("HUDCashManager: cash: " + cash);
        Debug.Log("HUDCashManager: crashCash: " + crashCash);
        Debug.Log("HUDCashManager: bestLapCash: " + bestLapCash);
        Debug.Log("HUDCashManager: airtimeCash: " + airtimeCash);
        Debug.Log("HUDCashManager: rankCash: " + rankCash);
        Debug.Log("HUDCashManager: crashes: " + crashes);
        Debug.Log("HUDCashManager: bestLaps: " + bestLaps);
        Debug.Log("HUDCashManager: total cash: " + GetTotalCash());
    }

    /// <summary>
    /// Starts both materials fully transparent, so the texts stay hidden until FadeIn runs.
    /// </summary>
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

    /// <summary>
    /// Must run as a coroutine. Alpha rises by fadeSpeed per second of frame time, so with
    /// fadeSpeed 1 a fade from 0 takes about a second, and the shadow copies the front alpha each
    /// frame.
    /// </summary>
    public virtual IEnumerator FadeIn()
    {
        cash = rankCash = crashCash = bestLapCash = airtimeCash = crashes = bestLaps = 0;
        airtime = 0;
        updateDisplay = true;
        nextUpdate = Time.time + nextUpdateInterval;
        while (fadingFrontMaterial.color.a < 1f)
        {
            Color frontColor = fadingFrontMaterial.color;
            frontColor.a = fadingFrontMaterial.color.a + Time.deltaTime * fadeSpeed;
            fadingFrontMaterial.color = frontColor;
            Color shadowColor = fadingShadowMaterial.color;
            shadowColor.a = fadingFrontMaterial.color.a;
            fadingShadowMaterial.color = shadowColor;
            yield return null;
        }
        // The last step can overshoot, e.g. 0.98 + 0.05 gives 1.03, so the front alpha is pinned
        // to exactly 1.
        Color endColor = fadingFrontMaterial.color;
        endColor.a = 1f;
        fadingFrontMaterial.color = endColor;
    }

    public virtual IEnumerator FadeOut()
    {
        // Counters are left untouched here, so the totals can still be read after the fade.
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
        // Cleared only after the loop, so the text keeps refreshing while it fades.
        updateDisplay = false;
    }

    public virtual void Update()
    {
        if (!updateDisplay)
            return;
        if (Time.time <= nextUpdate)
            return;
        message = Globals.FormatPrice(cash);
        frontText.text = shadowText.text = message;
        nextUpdate = Time.time + nextUpdateInterval;
    }

    /// <summary>
    /// The checked blocks here and below throw OverflowException when a sum leaves the int range,
    /// rather than wrapping.
    /// </summary>
    public virtual void AddCash(int amount)
    {
        cash = checked(cash + amount);
    }

    /// <summary>
    /// Counts one crash per call and adds the amount to both the running cash and the crash
    /// subtotal.
    /// </summary>
    public virtual void AddCrashCash(int amount)
    {
        crashes = checked(crashes + 1);
        cash = checked(cash + amount);
        crashCash = checked(crashCash + amount);
    }

    /// <summary>
    /// Replaces rather than adds and leaves cash alone; the value reaches the total only through
    /// GetTotalCash.
    /// </summary>
    public virtual void SetRankCash(int amount)
    {
        rankCash = amount;
    }

    public virtual void AddBestLapCash(int amount)
    {
        bestLaps = checked(bestLaps + 1);
        cash = checked(cash + amount);
        bestLapCash = checked(bestLapCash + amount);
    }

    public virtual void AddAirtimeCash(int amount)
    {
        cash = checked(cash + amount);
        airtimeCash = checked(airtimeCash + amount);
    }

    /// <summary>
    /// The cash parameter is a rate per second and hides the field of that name. The product is
    /// truncated, e.g. 1.239 s at 100 gives 123, and the field cash is not changed.
    /// </summary>
    public virtual void SetAirtime(float amount, float cash)
    {
        airtime = amount;
        airtimeCash = checked((int)(airtime * cash));
    }

    public virtual void CalculateAirtime(float amount, float cash)
    {
        airtimeCash = checked((int)(airtime * cash));
    }

    public virtual void AddAirtime(float amount)
    {
        airtime += amount;
    }

    public virtual int GetCash()
    {
        return cash;
    }

    public virtual int GetCrashCash()
    {
        return crashCash;
    }

    public virtual int GetBestLapCash()
    {
        return bestLapCash;
    }

    public virtual int GetAirtimeCash()
    {
        return airtimeCash;
    }

    public virtual int GetCrashes()
    {
        return crashes;
    }

    public virtual int GetBestLaps()
    {
        return bestLaps;
    }

    public virtual int GetRankCash()
    {
        return rankCash;
    }

    public virtual int GetTotalCash()
    {
        return checked(rankCash + cash);
    }

    /// <summary>
    /// Two decimal places in the current culture, e.g. 3.456 becomes "3.46".
    /// </summary>
    public virtual string GetAirtime()
    {
        return airtime.ToString("f2");
    }

    /// <summary>
    /// Finds the component in the scene on the first call and caches it. When none exists it logs
    /// and returns null, and it searches again on later calls.
    /// </summary>
    public static HUDCashManager GetInstance()
    {
        if (null == instance)
        {
            instance = (HUDCashManager)UnityEngine.Object.FindObjectOfType(typeof(HUDCashManager));
            if (null == instance)
                Debug.Log("Could not locate a HUDCashManager object. You have to have exactly one instance in the scene.");
        }
        return instance;
    }

    /// <summary>
    /// Leaves the inspector materials transparent and drops the cached instance.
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
