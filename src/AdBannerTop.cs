/*
 * Shows an ad banner at the top centre when this component starts.
 */
using System;
using UnityEngine;

[Serializable]
public class AdBannerTop : MonoBehaviour
{
	public AdBannerTop() : base()
	{
	}

	public void Start()
	{
		iAd4Unity.ShowBannerWithPosition(iAd4Unity.BannerPosition.TopCenter);
	}

	public void Main()
	{
	}
}
