/*
 * Tweens for UI objects, each run as a coroutine on the TweenManager object: fade an Image's
 * alpha, wait, scale or move a Transform, linearly over a duration from the values they start
 * with. Each returns its Tweener, whose OnComplete action runs once when the tween ends (at once
 * when it has already ended). Kill stops a tween where it is, without running that action.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ELDETEC.Tween
{
	//! 実行中のトゥイーン
	public class Tweener
	{
		protected float duration;
		protected Action<float> apply;
		protected Action completeAction;
		protected bool isFinished;
		protected Coroutine coroutine;

		public Tweener(float duration, Action<float> apply)
		{
			this.duration = duration;
			this.apply = apply;
			coroutine = TweenManager.Instance.StartCoroutine(run());
		}

		//! 終了時の処理を設定します
		public Tweener OnComplete(Action action)
		{
			if (!isFinished)
			{
				completeAction = action;
			}
			else if (action != null)
			{
				action();
			}
			return this;
		}

		//! 途中で止めます (終了時の処理は呼ばれません)
		public void Kill()
		{
			if (isFinished) { return; }
			completeAction = null;
			TweenManager.Instance.StopCoroutine(coroutine);
		}

		private IEnumerator run()
		{
			float timer = 0.0f;
			while (timer < duration)
			{
				apply(timer / duration);
				yield return null;
				timer += Time.deltaTime;
			}
			apply(1.0f);
			isFinished = true;

			if (completeAction != null)
			{
				var action = completeAction;
				completeAction = null;
				action();
			}
		}
	}

	//! トゥイーン用拡張メソッド
	public static class TweenExtensions
	{
		public static Tweener TwFade(this Image image, float alpha, float duration)
		{
			float from = image.color.a;
			return new Tweener(duration, (t) => {
				Color color = image.color;
				color.a = UnityEngine.Mathf.Lerp(from, alpha, t);
				image.color = color;
			});
		}

		public static Tweener TwWait(this Image image, float duration)
		{
			return new Tweener(duration, (t) => { });
		}

		public static Tweener TwScale(this Transform transform, Vector3 scale, float duration)
		{
			Vector3 from = transform.localScale;
			return new Tweener(duration, (t) => { transform.localScale = Mathf.Lerp(from, scale, t); });
		}

		public static Tweener TwMove(this Transform transform, Vector3 local_pos, float duration)
		{
			Vector3 from = transform.localPosition;
			return new Tweener(duration, (t) => { transform.localPosition = Mathf.Lerp(from, local_pos, t); });
		}
	}
}
