/*
 * Holds game-wide static settings: store app IDs and the current language, which starts as the
 * device language and can be changed at runtime. Language checks read this one shared value, so a
 * change affects later readers such as LocalImageSwitch when it starts.
 */
using UnityEngine;

namespace ELDETEC
{
	//! ゲーム設定
	public class Config : Singleton<Config>
	{
		public static string androidAppId;
		public static string iOSAppId;

		/// <summary>
		/// Read once, when the type is first initialized.
		/// </summary>
		private static SystemLanguage _language = Application.systemLanguage;
		public static SystemLanguage Language { get { return _language; } }

		//------------------------------------------------------------
		//! 言語を変更
		//------------------------------------------------------------
		public static void ChangeLanguage(SystemLanguage lang)
		{
			_language = lang;
		}

		//------------------------------------------------------------
		//! 日本語判定
		//------------------------------------------------------------
		public static bool IsJP()
		{
			return _language == SystemLanguage.Japanese ? true : false;
		}

		//------------------------------------------------------------
		//! 丸文字使用判定
		//------------------------------------------------------------
		public static bool IsUseCircleCorrect()
		{
			// Gives the same answer as IsJP.
			return _language == SystemLanguage.Japanese ? true : false;
		}
	}
}
