/*
 * Moves its transform from positionFrom to positionTo along an animation curve over Duration
 * seconds, then invokes OnComplete. Play starts it; with isPlayOnEnable it also starts each time
 * the object is enabled, so pooled effects that are only switched on play by themselves. The
 * positions are read every frame, so they may be set after enabling within the same frame.
 */
using UnityEngine;
using UnityEngine.Events;

public class CurveAnimator : MonoBehaviour {
	[SerializeField]
	protected AnimationCurve curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
	[SerializeField]
	protected float duration = 0.5f;
	[SerializeField]
	protected bool isPlayOnEnable = true;

	public Vector3 positionFrom;
	public Vector3 positionTo;

	public UnityEvent OnComplete = new UnityEvent();

	public float Duration {
		get { return duration; }
		set { duration = value; }
	}

	protected enum EState {
		idle, play
	}
	protected EState currState;
	protected EState nextState;
	protected int stateCounter;
	protected float stateTimer;

	protected Transform cachedTransform;

	void Awake() {
		stateCounter = 0;
		stateTimer = 0.0f;
		currState = EState.idle;
		nextState = EState.idle;

		cachedTransform = this.transform;
	}

	void OnEnable() {
		if (isPlayOnEnable) {
			Play();
		}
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
		case EState.play:
			updatePlay();
			break;
		}
	}

	private void changeState(EState next_state) {
		nextState = next_state;
	}

	private void updatePlay() {
		float t = duration > 0.0f ? Mathf.Clamp01(stateTimer / duration) : 1.0f;
		cachedTransform.localPosition = Vector3.Lerp(positionFrom, positionTo, curve.Evaluate(t));

		if (t >= 1.0f) {
			changeState(EState.idle);
			OnComplete.Invoke();
		}
	}

	public void Play() {
		// A play started while one is running begins again from the start.
		stateCounter = 0;
		stateTimer = 0.0f;
		changeState(EState.play);
	}
}
