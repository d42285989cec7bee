/*
 * Stores a DateTime in PlayerPrefs as newline-separated text of the year, month, day, hour, minute
 * and second, and reads it back. When the key is missing, a default is used.
 */
using System;
using UnityEngine;

namespace ELDETEC
{
	//! 保存関連ユーティリティクラス
	public static class SaveUtils
	{
		//---------------------------------------------------------------
		//! 日付を保存する
		//---------------------------------------------------------------
		public static void SetDate(string key, DateTime date)
		{
			// Milliseconds and DateTime.Kind are not stored, so a value read back is whole seconds
			// with unspecified kind.
			string text = "";
			text += date.Year.ToString() + "\n";
			text += date.Month.ToString() + "\n";
			text += date.Day.ToString() + "\n";
			text += date.Hour.ToString() + "\n";
			text += date.Minute.ToString() + "\n";
			text += date.Second.ToString();

			PlayerPrefs.SetString(key, text);
		}

		//---------------------------------------------------------------
		//! 日付を取得する
		//---------------------------------------------------------------
		public static DateTime GetDate(string key, DateTime date)
		{
			string text = PlayerPrefs.GetString(key, "");
			// A missing key or empty saved text returns the given default.
			if (text == "") { return date; }
			char[] seps = { '\n' };
			var items = text.Split(seps);
			return new DateTime(int.Parse(items[0]), int.Parse(items[1]), int.Parse(items[2]), int.Parse(items[3]), int.Parse(items[4]), int.Parse(items[5]));
		}
	}
}
