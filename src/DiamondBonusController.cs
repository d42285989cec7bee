/*
 * Bonus shown on the results screen when the diamonds earned are multiplied (the no-ads purchase,
 * a watched reward video). Play credits the extra diamonds at once, pops up the rate and then
 * counts the given number text from the base amount up to the multiplied one; IsPlaying holds
 * until the count has finished. The base amount itself is credited by ResultSceneManager.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;
using ELDETEC.Tween;

public class DiamondBonusController : MonoBehaviour {
	[SerializeField]
	protected Text rateText;

	private const float cAppearDuration = 0.3f;
	private const float cSlideDuration = 0.5f;

	protected int fromDiamond;
	protected int toDiamond;
	protected SlideNumberEffectController numberText;

	protected enum EState {
		idle, appear, slide
	}
	protected EState currState;
	protected EState nextState;
	protected int stateCounter;
	protected float stateTimer;

	public bool IsPlaying {
		get { return currState != EState.idle || nextState != EState.idle; }
	}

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
		case EState.appear:
			updateAppear();
			break;
		case EState.slide:
			updateSlide();
			break;
		}
	}

	private void changeState(EState next_state) {
		nextState = next_state;
	}

	private void updateAppear() {
		if (stateCounter == 0) {
			SoundManager.Instance.PlaySe("bonus");
			this.transform.localScale = Vector3.zero;
			this.transform.TwScale(Vector3.one, cAppearDuration);
		}

		if (stateTimer > cAppearDuration) {
			changeState(EState.slide);
		}
	}

	private void updateSlide() {
		if (stateCounter == 0) {
			numberText.SlideToNumber(fromDiamond, toDiamond, cSlideDuration);
		}

		if (stateTimer > cSlideDuration) {
			changeState(EState.idle);
		}
	}

	public void Play(float rate, int diamond, SlideNumberEffectController text) {
		// Switched on first, so a first activation's Awake runs before the state is set.
		this.gameObject.SetActive(true);

		fromDiamond = diamond;
		toDiamond = (int)(diamond * rate);
		numberText = text;
		rateText.text = "x" + rate.ToString();

		GameVariables.Instance.AddNumDiamond(toDiamond - fromDiamond);

		changeState(EState.appear);
	}
}
