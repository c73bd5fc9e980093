using UnityEngine;
using System.Reflection;
using ChartboostSDK;

namespace PRIRORA.Ads
{
	/// <summary>
	/// Shows the top banner, and fetches and plays interstitials and rewarded videos. When a rewarded
	/// video was watched to the end, FinishedVideoAd turns true, and once the video closes the top
	/// scene's OnFocusScene is called, where the scene grants its reward and calls
	/// ResetVideoAdStatus.
	/// </summary>
	public class AdManager : Manager
	{
		public static AdManager Instance {set; get;}

		private bool m_finishedVideoAd = false;

		public bool FinishedVideoAd
		{
			get { return m_finishedVideoAd; }
		}

		protected override void _Initialize(params object[] param)
		{
			Instance = this;

			Chartboost.didCompleteRewardedVideo += _OnCompleteRewardedVideo;
			Chartboost.didDismissRewardedVideo += _OnDismissRewardedVideo;

			FetchInterstitialAd();
			FetchRewardedVideo();
		}

		protected override bool _HasInitialized()
		{
			return Instance != null;
		}

		protected override void _Dispose()
		{
			Chartboost.didCompleteRewardedVideo -= _OnCompleteRewardedVideo;
			Chartboost.didDismissRewardedVideo -= _OnDismissRewardedVideo;

			if (Instance == this) Instance = null;
		}

		public void ShowBannerTop()
		{
			Chartboost.showBanner(true);
		}

		public void HideBanner()
		{
			Chartboost.hideBanner();
		}

		public bool IsInterstitialAdAvailable()
		{
			return Chartboost.hasInterstitial(CBLocation.Default);
		}

		public bool IsRewardedVideoAvailable()
		{
			return Chartboost.hasRewardedVideo(CBLocation.Default);
		}

		public void FetchInterstitialAd()
		{
			Chartboost.cacheInterstitial(CBLocation.Default);
		}

		public void FetchRewardedVideo()
		{
			Chartboost.cacheRewardedVideo(CBLocation.Default);
		}

		public void PlayRewardedVideo()
		{
			Chartboost.showRewardedVideo(CBLocation.Default);
		}

		public void ResetVideoAdStatus()
		{
			m_finishedVideoAd = false;
		}

		private void _OnCompleteRewardedVideo(CBLocation location, int reward)
		{
			m_finishedVideoAd = true;
		}

		/// <summary>
		/// The game gets its focus back when the video closes; the top scene is told through its
		/// public OnFocusScene, when it has one.
		/// </summary>
		private void _OnDismissRewardedVideo(CBLocation location)
		{
			if (SceneManager.Instance == null) return;

			object scene = SceneManager.Instance.CurrentScene;
			if (scene == null) return;

			MethodInfo onFocus = scene.GetType().GetMethod("OnFocusScene", BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
			if (onFocus != null)
			{
				onFocus.Invoke(scene, null);
			}
		}
	}
}
