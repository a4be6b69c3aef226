/*
 * Shows a banner at startup, then hides it, shows it again and moves it to the bottom at set times
 * after level load, logging visibility each time.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class iAd4UnityDemo : MonoBehaviour
{
	private bool hasHidden;

	private bool hasShown;

	private bool hasChangedPosition;

	public iAd4UnityDemo() : base()
	{
	}

	public void Start()
	{
		iAd4Unity.ShowBannerWithPosition(iAd4Unity.BannerPosition.TopCenter);
	}

	public void Update()
	{
		// Because this is an else-if chain, at most one step runs per frame. Each flag makes its
		// step run only once. If a frame first arrives at 36 seconds, the banner is hidden on that
		// frame, shown on the next and moved on the third.
		if (Time.timeSinceLevelLoad > 15f && !hasHidden)
		{
			iAd4Unity.HideBanner();
			Debug.Log("Ad is visible? " + iAd4Unity.IsBannerVisible());
			hasHidden = true;
		}
		else if (Time.timeSinceLevelLoad > 25f && !hasShown)
		{
			iAd4Unity.ShowBanner();
			hasShown = true;
			Debug.Log("Ad is visible? " + iAd4Unity.IsBannerVisible());
		}
		else if (Time.timeSinceLevelLoad > 35f && !hasChangedPosition)
		{
			iAd4Unity.ShowBannerWithPosition(iAd4Unity.BannerPosition.BottomCenter);
			hasChangedPosition = true;
			Debug.Log("Ad is visible? " + iAd4Unity.IsBannerVisible());
		}
	}

	public void Main()
	{
	}
}
