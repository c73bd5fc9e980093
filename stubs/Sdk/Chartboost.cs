// Stand-in for the Chartboost ad SDK (namespace ChartboostSDK; the game's ChartboostSDKTypedefs.cs
// holds its enums): no ad server is reachable, so ads are always available, and showing one
// completes at once: a rewarded video reports itself watched, then dismissed. The banner, which
// this network does not serve, is only a shown/hidden state.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		private string m_name;

		public CBLocation(string name)
		{
			m_name = name;
		}

		public override string ToString()
		{
			return m_name;
		}
	}

	public static class Chartboost
	{
		/// <summary>
		/// Reward given with each completed rewarded video.
		/// </summary>
		public const int REWARD = 1;

		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;

		public static bool IsBannerShown { get; private set; }

		public static void cacheInterstitial(CBLocation location)
		{
			if (didCacheInterstitial != null) didCacheInterstitial(location);
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return true;
		}

		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("Ad: interstitial shown at " + location);
			if (didDismissInterstitial != null) didDismissInterstitial(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			if (didCacheRewardedVideo != null) didCacheRewardedVideo(location);
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return true;
		}

		public static void showRewardedVideo(CBLocation location)
		{
			Debug.Log("Ad: rewarded video shown at " + location + ", watched to the end");
			if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, REWARD);
			if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
		}

		public static void showBanner(bool top)
		{
			IsBannerShown = true;
			Debug.Log("Ad: banner shown at the " + (top ? "top" : "bottom"));
		}

		public static void hideBanner()
		{
			IsBannerShown = false;
			Debug.Log("Ad: banner hidden");
		}
	}
}
