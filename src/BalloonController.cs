/*
 * Speech balloon of the secretary. Open pops it up from nothing to full size and Close shrinks it
 * away, each with a scale tween (a new one stops the one still running); Close hands its tween
 * back so the caller can follow on when it has shut. CloseImmediately hides it at once.
 */
using UnityEngine;
using ELDETEC;
using ELDETEC.Tween;

public class BalloonController : MonoBehaviour {
	private const float cDuration = 0.3f;

	protected Tweener tweener;

	public void Open() {
		killTween();
		this.transform.localScale = Vector3.zero;
		tweener = this.transform.TwScale(Vector3.one, cDuration);
	}

	public Tweener Close() {
		killTween();
		tweener = this.transform.TwScale(Vector3.zero, cDuration);
		return tweener;
	}

	public void CloseImmediately() {
		killTween();
		this.transform.localScale = Vector3.zero;
	}

	private void killTween() {
		if (tweener != null) {
			tweener.Kill();
		}
	}
}
