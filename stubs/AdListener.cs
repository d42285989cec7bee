// Stands in for the ad service (banner, interstitial and reward video ads): shows nothing and logs each ad; a reward video is always ready and is watched to its end.
using System;
using UnityEngine;

namespace ELDETEC
{
	public class AdListener : SingletonMonoBehaviour<AdListener>
	{
		public Action userCallbackOnReward;
		public Action userCallbackOnRewardClose;

		public void ShowInterstitial()
		{
			Debug.Log("AdListener: interstitial ad shown");
		}

		public void ShowBanner()
		{
			Debug.Log("AdListener: banner shown");
		}

		public void HideBanner()
		{
			Debug.Log("AdListener: banner hidden");
		}

		public bool IsLoadedRewardBasedVideo()
		{
			return true;
		}

		//! 最後まで視聴した動画として、報酬、閉じるの順にコールバックを呼ぶ
		public void ShowRewardBasedVideo()
		{
			Debug.Log("AdListener: reward video watched to its end");
			if (userCallbackOnReward != null)
			{
				userCallbackOnReward();
			}
			if (userCallbackOnRewardClose != null)
			{
				userCallbackOnRewardClose();
			}
		}
	}
}
