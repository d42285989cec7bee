/*
 * Shows a number in the Text beside it and counts it up or down to a new value over a short time.
 * SetNumber shows a value at once; SlideToNumber counts from the shown value, or from a given one,
 * to the target. While counting, IsEnableSe plays a tick at a steady interval.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

using Mathf = UnityEngine.Mathf;

public class SlideNumberEffectController : MonoBehaviour {
	public bool IsEnableSe { get; set; }

	protected Text text;

	protected int number;		//!< 表示中の数
	protected int fromNumber;
	protected int toNumber;
	protected float slideDuration;
	protected float seTimer;

	private const float cSlideDuration = 0.5f;
	private const float cSeInterval = 0.08f;
	private const string cSeName = "count";

	protected enum EState {
		idle, slide
	}
	protected EState currState;
	protected EState nextState;
	protected int stateCounter;
	protected float stateTimer;

	void Awake() {
		stateCounter = 0;
		stateTimer = 0.0f;
		currState = EState.idle;
		nextState = EState.idle;
	}

	void Update() {
		++stateCounter;
		stateTimer += Time.deltaTime;

		if (currState != nextState) {
			currState = nextState;
			stateCounter = 0;
			stateTimer = 0.0f;
		}

		switch (currState) {
		case EState.idle:
			break;
		case EState.slide:
			updateSlide();
			break;
		}
	}

	private void changeState(EState next_state) {
		nextState = next_state;
	}

	private void updateSlide() {
		if (stateCounter == 0) {
			seTimer = 0.0f;
		}

		float t = slideDuration > 0.0f ? Mathf.Clamp01(stateTimer / slideDuration) : 1.0f;
		setText((int)Mathf.Lerp(fromNumber, toNumber, t));

		if (IsEnableSe) {
			seTimer -= Time.deltaTime;
			if (seTimer <= 0.0f) {
				SoundManager.Instance.PlaySe(cSeName);
				seTimer = cSeInterval;
			}
		}

		if (t >= 1.0f) {
			changeState(EState.idle);
		}
	}

	private void setText(int n) {
		if (text == null) {
			text = GetComponent<Text>();
		}
		number = n;
		text.text = n.ToString();
	}

	public void SetNumber(int n) {
		setText(n);
		changeState(EState.idle);
	}

	public void SlideToNumber(int to) {
		SlideToNumber(number, to, cSlideDuration);
	}

	public void SlideToNumber(int from, int to, float duration) {
		fromNumber = from;
		toNumber = to;
		slideDuration = duration;
		setText(from);

		// A slide started while one is running begins again from the start.
		stateCounter = 0;
		stateTimer = 0.0f;
		changeState(EState.slide);
	}
}
