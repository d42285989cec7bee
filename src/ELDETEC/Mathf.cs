/*
 * Vector maths beside UnityEngine.Mathf: a clamped Lerp of two positions, and Approach, which
 * moves a position a share of the way toward a target each call and snaps onto it once within a
 * threshold.
 */
using UnityEngine;

namespace ELDETEC
{
	//! 数学ユーティリティ
	public static class Mathf
	{
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * UnityEngine.Mathf.Clamp01(t);
		}

		//---------------------------------------------------------------
		//! current を target へ rate の割合だけ近づける
		//! threshold 以内に入ったら target に合わせて終了を返す
		//---------------------------------------------------------------
		public static Vector3 Approach(out bool is_finished, Vector3 target, Vector3 current, float rate, float threshold)
		{
			Vector3 next = current + (target - current) * rate;
			is_finished = (target - next).magnitude <= threshold;
			return is_finished ? target : next;
		}
	}
}
