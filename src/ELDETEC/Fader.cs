/*
 * Runs a full-screen fade on the attached Image: it fades to opaque, holds, then fades back to
 * transparent. While the fade runs, the image takes raycasts, so it blocks clicks on anything
 * underneath. Fade and OnComplete both return the fader, so they can be chained, and the callback
 * is cleared after it runs once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ELDETEC.Tween;

namespace ELDETEC
{
	//---------------------------------------------------------------
	//! フェードクラス
	//---------------------------------------------------------------
	public class Fader : SingletonMonoBehaviour<Fader>
	{
		protected Image image;
		protected Action completeAction;

		protected override void Awake()
		{
			base.Awake();
			image = GetComponent<Image>();

			// Starts fully transparent and lets clicks through until a fade begins.
			image.color = new Color(image.color.r, image.color.g, image.color.b, 0.0f);
			image.raycastTarget = false;
		}

		public Fader Fade(float fade_duration, float wait_duration)
		{
			fadeIn(fade_duration, wait_duration);
			return this;
		}

		private void fadeIn(float fade_duration, float wait_duration)
		{
			image.raycastTarget = true;

			image.TwFade(1.0f, fade_duration).OnComplete(() =>
			{
				wait(fade_duration, wait_duration);
			});
		}

		private void wait(float fade_duration, float wait_duration)
		{
			image.TwWait(wait_duration).OnComplete(() =>
			{
				fadeOut(fade_duration);
			});
		}

		private void fadeOut(float fade_duration)
		{
			image.TwFade(0.0f, fade_duration).OnComplete(() =>
			{
				image.raycastTarget = false;
			});

			// Runs as soon as the fade-out starts, not when it ends.
			if (completeAction != null)
			{
				completeAction();
				completeAction = null;
			}
		}

		public void Update()
		{
			DebugConsole.Instance.Write("fader : " + image.raycastTarget.ToString());
		}

		public Fader OnComplete(Action action)
		{
			completeAction = action;
			return this;
		}
	}

}
