/*
 * Small helpers: a color from a packed 0xRRGGBBAA value, and an in-place shuffle that draws from
 * UnityEngine.Random, so a fixed seed repeats the order.
 */
using UnityEngine;

namespace ELDETEC
{
	//! 汎用ユーティリティクラス
	public static class Utils
	{
		//---------------------------------------------------------------
		//! 0xRRGGBBAA から色を作る
		//---------------------------------------------------------------
		public static Color GetRgbColor(uint rgba)
		{
			return new Color(
				((rgba >> 24) & 0xff) / 255.0f,
				((rgba >> 16) & 0xff) / 255.0f,
				((rgba >> 8) & 0xff) / 255.0f,
				(rgba & 0xff) / 255.0f);
		}

		//---------------------------------------------------------------
		//! 配列をシャッフルする (Fisher-Yates)
		//---------------------------------------------------------------
		public static void Shuffle<T>(ref T[] array)
		{
			for (int i = array.Length - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = array[i];
				array[i] = array[j];
				array[j] = tmp;
			}
		}
	}
}
