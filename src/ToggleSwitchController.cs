/*
 * On/off switch of a bought building in the store. Its knob slides between the off and on
 * positions; GoToOn animates, while GoToOnImmediately and GoToOffImmediately snap to the state the
 * store asks for and leave a slide already heading there to finish. A tap flips it and puts the
 * building into use or back to the default one through the StoreProductController holding it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ELDETEC;

using Mathf = UnityEngine.Mathf;

public class ToggleSwitchController : MonoBehaviour, IPointerClickHandler {
	[SerializeField]
	protected Transform knob;
	[SerializeField]
	protected Vector3 onPosition;
	[SerializeField]
	protected Vector3 offPosition;

	private const float cDuration = 0.2f;

	protected enum EState {
		off, goingOn, on, goingOff
	}
	protected EState currState = EState.off;
	protected EState nextState = EState.off;
	protected int stateCounter;
	protected float stateTimer;

	void Update() {
		++stateCounter;
		stateTimer += Time.deltaTime;

		if (currState != nextState) {
			currState = nextState;
			stateCounter = 0;
			stateTimer = 0.0f;
		}

		switch (currState) {
		case EState.goingOn:
			updateGoing(offPosition, onPosition, EState.on);
			break;
		case EState.goingOff:
			updateGoing(onPosition, offPosition, EState.off);
			break;
		}
	}

	private void changeState(EState next_state) {
		nextState = next_state;
	}

	private bool isOn() {
		return nextState == EState.on || nextState == EState.goingOn;
	}

	private void updateGoing(Vector3 from, Vector3 to, EState arrived_state) {
		float t = Mathf.Clamp01(stateTimer / cDuration);
		knob.localPosition = Vector3.Lerp(from, to, t);
		if (t >= 1.0f) {
			changeState(arrived_state);
		}
	}

	public void GoToOn() {
		if (!isOn()) {
			changeState(EState.goingOn);
		}
	}

	private void goToOff() {
		if (isOn()) {
			changeState(EState.goingOff);
		}
	}

	public bool GoToOnImmediately() {
		if (nextState != EState.goingOn) {
			knob.localPosition = onPosition;
			changeState(EState.on);
		}
		return isOn();
	}

	public bool GoToOffImmediately() {
		if (nextState != EState.goingOff) {
			knob.localPosition = offPosition;
			changeState(EState.off);
		}
		return !isOn();
	}

	public virtual void OnPointerClick(PointerEventData event_data) {
		SoundManager.Instance.PlaySe("click");

		var product = GetComponentInParent<StoreProductController>();
		if (isOn()) {
			goToOff();
			product.DisableBuilding();
		}
		else {
			GoToOn();
			product.EnableBuilding();
		}
	}
}
