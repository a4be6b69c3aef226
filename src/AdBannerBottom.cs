/*
 * Shows an ad banner at the bottom centre when this component starts.
 */
using System;
using UnityEngine;

[Serializable]
public class AdBannerBottom : MonoBehaviour
{
	public AdBannerBottom() : base()
	{
	}

	public void Start()
	{
		iAd4Unity.ShowBannerWithPosition(iAd4Unity.BannerPosition.BottomCenter);
	}

	public void Main()
	{
	}
}
