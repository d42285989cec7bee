/*
 * Slides a screen's panel between the place it was laid out at and a place just past the screen
 * edge, with a move tween. Init puts the panel at one of the two and chooses the edge: the right
 * one by default, the left one when reversed, the top or bottom one when vertical. A new slide
 * stops the one still running, so the last request decides where the panel ends.
 */
using UnityEngine;
using ELDETEC.Tween;

namespace ELDETEC
{
	//! スライドイン/アウトするシーンオブジェクト
	public class SlideInSceneObjController : MonoBehaviour
	{
		[SerializeField] protected float duration = 0.3f;

		protected Transform cachedTransform;
		protected Vector3 inPos;
		protected Vector3 outPos;
		protected Tweener tween;

		private void Awake()
		{
			cachedTransform = transform;
			inPos = cachedTransform.localPosition;
			setOutPos(false, false);
		}

		public void Init()
		{
			Init(false, false, false);
		}

		//---------------------------------------------------------------
		//! 表示状態 (true で画面内) とスライドしてくる端を設定します
		//---------------------------------------------------------------
		public void Init(bool is_shown, bool is_vertical, bool is_reverse)
		{
			setOutPos(is_vertical, is_reverse);
			stop();
			cachedTransform.localPosition = is_shown ? inPos : outPos;
		}

		public Tweener SlideIn()
		{
			return move(inPos);
		}

		public Tweener SlideOut()
		{
			return move(outPos);
		}

		public void SlideOutImmediately()
		{
			stop();
			cachedTransform.localPosition = outPos;
		}

		// The screen is the canvas at the root: the panel goes one screen width (or height) away.
		private void setOutPos(bool is_vertical, bool is_reverse)
		{
			Rect screen = ((RectTransform)cachedTransform.root).rect;
			Vector3 offset = is_vertical ? new Vector3(0.0f, screen.height, 0.0f) : new Vector3(screen.width, 0.0f, 0.0f);
			outPos = is_reverse ? inPos - offset : inPos + offset;
		}

		private Tweener move(Vector3 pos)
		{
			stop();
			tween = cachedTransform.TwMove(pos, duration);
			return tween;
		}

		private void stop()
		{
			if (tween != null)
			{
				tween.Kill();
				tween = null;
			}
		}
	}
}
