/*
 * Shows exactly one of two objects at start: the Japanese image when Config's language is
 * Japanese, and the global image otherwise.
 */
using UnityEngine;

namespace ELDETEC
{
	//! ローカライズ画像切り替えクラスです
	public class LocalImageSwitch : MonoBehaviour
	{
		public GameObject imageJP;
		public GameObject imageGlb;

		//! 開始時に呼ばれます
		void Start()
		{
			imageJP.SetActive(false);
			imageGlb.SetActive(false);

			if (Config.Language == SystemLanguage.Japanese)
			{
				imageJP.SetActive(true);
			}
			else
			{
				imageGlb.SetActive(true);
			}
		}
	}
}
