/*
 * Plays an optional click sound through SoundManager when an instance exists, then opens the
 * Android store page for Config.androidAppId.
 */
using UnityEngine;

namespace ELDETEC
{
	//! 評価リンク用ボタン制御クラスです
	public class RatingButton : MonoBehaviour
	{
		public string clickSeName;

		//! クリックされたタイミングで呼ばれます
		public void ClickCallback()
		{
			if (clickSeName != null && SoundManager.Instance)
			{
				SoundManager.Instance.PlaySe(clickSeName);
			}

			Application.OpenURL("market://details?id=" + Config.androidAppId);
		}
	}
}
