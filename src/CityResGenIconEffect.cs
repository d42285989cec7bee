/*
 * Animates one pooled collection icon. A Set call sizes it, picks its sprite and optional bag, and
 * records a target. The CurveAnimator then raises the icon; when the curve completes, the icon
 * waits, tweens to the target and deactivates itself, which returns it to
 * CityResGenEffectManager's pool. A state machine run from Update makes the icon bob while it is
 * in the floating state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ELDETEC;
using Mathf = UnityEngine.Mathf;
using ELDETEC.Tween;

public class CityResGenIconEffect : MonoBehaviour {

	/// <summary>
	/// Indexed by EBagType: Item1 is the image's local y and Item2 the square rect size, so bag
	/// type 1 puts the image at y -15 with size 45.
	/// </summary>
	protected static readonly ELDETEC.Tuple<float,float>[]	placementDatas = new ELDETEC.Tuple<float, float>[] {
		new ELDETEC.Tuple<float, float>(0.0f,	80.0f),
		new ELDETEC.Tuple<float, float>(-15f,	45f),
		new ELDETEC.Tuple<float, float>(0.0f,	55f),
		new ELDETEC.Tuple<float, float>(-10f,	60f),
	};

	protected Transform	cachedTransform;
	protected Vector3	localTargetPos;
	[SerializeField]
	protected RectTransform	rect;
	[SerializeField]
	protected Image			image;
	[SerializeField]
	protected Image			bag;
	[SerializeField]
	protected CurveAnimator	animator;
	[SerializeField]
	protected Text			text;

	protected Vector3	basePos;	//!< floatingの時に基準となる座標

	[SerializeField]
	protected float	floatingRange;	//!< floatingのとき上下する幅
	[SerializeField]
	protected float floatingSpeed;	//!< floatingのスピード

	protected enum EState {
		wait, awake, floating, go
	}
	protected EState	currState;
	protected EState	nextState;
	protected int		stateCounter;
	protected float		stateTimer;

	private const float cDuration = 0.5f;

	void Awake() {
		stateCounter	= 0;
		stateTimer		= 0.0f;

		currState	= EState.wait;
		nextState	= EState.wait;

		cachedTransform	= this.transform;

		// Registered once in Awake, so every reuse from the pool repeats the chain of curve, wait
		// and move.
		animator.OnComplete.AddListener(()=>{
			Invoke("move", GameVariables.Instance.durationIconEffectAnimWait);
		});
		animator.Duration			= GameVariables.Instance.durationIconEffectAnim;
	}

	void Update() {

		++stateCounter;
		stateTimer	+= Time.deltaTime;

		// changeState only records nextState; the switch happens here on the next Update and
		// resets counter and timer, so the new state's first frame sees stateCounter 0.
		if(currState!=nextState) {
			currState		= nextState;
			stateCounter	= 0;
			stateTimer		= 0.0f;
		}

		switch(currState) {
		case EState.wait:
			break;
		case EState.awake:
			break;
		case EState.floating:
			updateFloating();
			break;
		case EState.go:
			break;
		}
	}

	private void changeState(EState next_state) {
		nextState	= next_state;
	}

	private void updateFloating() {
		// Captures the rest position on the state's first frame, so the bob swings around where
		// the icon was when floating began.
		if(stateCounter==0) {
			basePos	= cachedTransform.localPosition;
		}

		// For example, range 10 and speed π give an offset of 10 at 0.5 s and 0 at 1 s.
		float	d	= floatingRange * Mathf.Sin( stateTimer * floatingSpeed );

		Vector3	pos	= basePos;
			pos.y	+= d;

		cachedTransform.localPosition	= pos;
	}

	public void Set(EBlockType t, Vector3 target_world_pos, EBagType bag_type) {
		Set(GameVariables.Instance.ResIcons[(int)t], target_world_pos, bag_type);
	}

	public void Set(Sprite spr, Vector3 target_world_pos, EBagType bag_type) {
		if (bag_type==EBagType.none) {
			bag.gameObject.SetActive(false);
		}
		else {
			bag.gameObject.SetActive(true);
			bag.sprite	= GameVariables.Instance.BagSprites[(int)bag_type];
		}
		// Bag type also indexes placementDatas, so it has to lie in 0–3.
		Vector2 size					= new Vector2(placementDatas[(int)bag_type].Item2, placementDatas[(int)bag_type].Item2);
		rect.sizeDelta					= size;
		image.sprite					= spr;
		var pos							= image.transform.localPosition;
		pos.y							= placementDatas[(int)bag_type].Item1;
		image.transform.localPosition	= pos;

		// Kept in parent space, the space of localPosition, toward which move tweens the icon.
		localTargetPos					= cachedTransform.parent.InverseTransformPoint(target_world_pos);
		animator.gameObject.SetActive(true);
		animator.positionFrom			= cachedTransform.localPosition;
		animator.positionTo				= animator.positionFrom + new Vector3(0f, 100f, 0f);
		text.gameObject.SetActive(false);
		changeState(EState.awake);
	}

	public void Set(EBlockType t, Vector3 target_world_pos, Vector2 size) {
		bag.gameObject.SetActive(false);
		rect.sizeDelta					= size;
		// The image's local y stays at whatever an earlier Set on this reused instance gave it.
		image.sprite					= GameVariables.Instance.ResIcons[(int)t];
		localTargetPos					= cachedTransform.parent.InverseTransformPoint(target_world_pos);
		animator.gameObject.SetActive(true);
		animator.positionFrom			= cachedTransform.localPosition;
		animator.positionTo				= animator.positionFrom + new Vector3(0f, 100f, 0f);
		// Both Set overloads hide the count text, so SetText has to come after Set.
		text.gameObject.SetActive(false);

		changeState(EState.awake);
	}

	public void SetText(int num) {
		text.gameObject.SetActive(true);
		text.text		= "x "+num.ToString();
	}

	[ContextMenu("move")]
	protected void move() {
		// Deactivating on arrival frees the instance for the manager's next birthIconEffect.
		cachedTransform.TwMove(localTargetPos, GameVariables.Instance.durationIconEffectMove).OnComplete(()=> {
			this.gameObject.SetActive(false);
		});
	}
}
