/*
 * Opens the Android store page for the serialized app ID when its click handler is called.
 */
using UnityEngine;

namespace ELDETEC
{
	//! アプリストア用リンク制御クラスです
	public class AppStoreLinkController : MonoBehaviour
	{
		[SerializeField] protected string androidAppId;
		[SerializeField] protected string iOSAppId;

		//! クリックされたタイミングで呼ばれます
		public void OnClick()
		{
			Application.OpenURL("market://details?id=" + androidAppId);
		}
	}
}
