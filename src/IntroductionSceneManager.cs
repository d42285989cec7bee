/*
 * Runs a paged introduction inside a sliding scene object. EnterScene slides the panel in and then
 * requests the introduction state, which Update applies on the next frame. Update drives a small
 * state machine: it copies nextState into currState at the top of a frame and resets stateCounter
 * and stateTimer, so each state's first-frame work runs when the counter is 0. In the introduction
 * state, each tap after one second either closes the balloon and opens the next page or, on the
 * last page, moves to finished. That state slides the panel out, then the component disables
 * itself and stores the has-seen flag in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 説明シーンのマネージャ
/// </summary>
public class IntroductionSceneManager : ELDETEC.SingletonMonoBehaviour<IntroductionSceneManager> {
	[SerializeField]
	protected ELDETEC.SlideInSceneObjController sceneObj;

	// バルーンの高さ
	protected float[] balloonHeights = new float[]{
		600f,
		600f,
		1700f,
		1700f,
		1700f,
		1700f,
	};

	[SerializeField]
	protected GameObject[] contents;
	[SerializeField]
	protected Text pageText;
	[SerializeField]
	protected BalloonController balloon;
	[SerializeField]
	protected RectTransform balloonRect;
	[SerializeField]
	protected GameObject pleaseTapObj;
	[SerializeField]
	protected SecretaryController secretary;

	// ページの管理用
	protected int pageCounter;

	// 状態管理用
	protected enum EState {
		sleep,
		introduction,
		finished,
	}
	/// <summary>
	/// Only changeState writes nextState, and Update copies it here, so a change requested during a
	/// frame takes effect at the start of the next Update.
	/// </summary>
	protected EState currState;
	protected EState nextState;

	// ステート用のカウンター
	protected int stateCounter;
	protected float stateTimer;	// 秒カウンター

	// プロパティ
	public bool IsActive {
		get {
			return this.sceneObj.gameObject.activeSelf;
		}
	}

	//--------------------------------------------------
	// Unityのコールバック
	//--------------------------------------------------
	void Awake() {
		this.stateCounter = 0;
		this.stateTimer = 0;
		this.currState = EState.sleep;
		this.nextState = EState.sleep;
	}

	void Start() {
		this.balloon.CloseImmediately();
		// Init is called while the scene object is active, and the object is then hidden until
		// EnterScene.
		this.sceneObj.gameObject.SetActive(true);
		this.sceneObj.Init(false, false, false);
		this.sceneObj.gameObject.SetActive(false);

		foreach (GameObject content in this.contents) {
			content.SetActive(false);
		}
		pleaseTapObj.SetActive(false);
	}

	void Update() {
		this.stateCounter++;
		this.stateTimer += Time.deltaTime;
		if (this.currState != this.nextState) {
			this.currState = this.nextState;
			// Resetting to 0 after the increment above makes the entry frame of a new state see
			// stateCounter == 0.
			this.stateCounter = 0;
			this.stateTimer = 0;
		}

		// 状態に応じた処理
		switch (this.currState) {
		case EState.introduction: this.updateIntroduction(); break;
		case EState.finished: this.updateFinished(); break;
		}
	}

	// 状態を変えるときはこっちを使う
	void changeState(EState next_state) {
		this.nextState = next_state;
	}

	bool isTouched() {
		return Input.touchCount > 0;
	}

	void open() {
		this.contents[pageCounter].SetActive(true);
		// Shows a one-based page label, e.g. pageCounter 0 with 6 contents gives "1/6".
		this.pageText.text = (pageCounter + 1).ToString() + "/"
			+ this.contents.Length.ToString();

		// バルーンの高さを設定
		Vector2 sd = this.balloonRect.sizeDelta;
		sd.y = this.balloonHeights[pageCounter];
		this.balloonRect.sizeDelta = sd;

		this.balloon.Open();

		this.secretary.StartLipSync();
	}

	//--------------------------------------------------
	// 各ステートごとの処理
	//--------------------------------------------------
	void updateIntroduction() {
		if (this.stateCounter == 0) {
			this.open();
		}

		if (this.stateTimer > 1.0f) {
			// 一秒後に、タップを促すラベルを出す
			if (!this.pleaseTapObj.activeSelf) {
				this.pleaseTapObj.SetActive(true);
			}

			// タッチしたら、最後のページかで処理を決める
			if (this.isTouched()) {
				ELDETEC.SoundManager.Instance.PlaySe("click");

				this.pleaseTapObj.SetActive(false);
				// Restarting the timer means the next tap is accepted only after another second,
				// when the prompt also reappears, so a held touch advances at most one page per
				// second.
				this.stateTimer = 0;
				if (pageCounter == this.contents.Length - 1) {
					changeState(EState.finished);
				} else {
					// The page switch waits for the balloon's close animation; only then is the
					// old page hidden, the counter advanced and the new page opened with its own
					// height.
					this.balloon.Close().OnComplete(() => {
						this.contents[pageCounter].SetActive(false);
						++this.pageCounter;
						this.open();
					});
				}
			}
		}
	}
	void updateFinished() {
		if (this.stateCounter == 0) {
			this.balloon.Close();
			this.pleaseTapObj.SetActive(false);
			// onSlideOutFinished runs only after the slide-out animation completes.
			this.sceneObj.SlideOut().OnComplete(() => { this.onSlideOutFinished(); });
		}
	}

	//--------------------------------------------------
	// 外部に公開している機能
	//--------------------------------------------------

	/// <summary>
	/// シーンに入る
	/// </summary>
	[ContextMenu("EnterScene")]
	public void EnterScene() {
		this.sceneObj.gameObject.SetActive(true);
		this.sceneObj.SlideIn().OnComplete(() => {
			this.changeState(EState.introduction);
		});
	}

	// アニメーション終了を受けての終了処理
	void onSlideOutFinished() {
		// With enabled set to false, Update stops, so the finished state's work is not repeated;
		// the PlayerPrefs value written afterwards records that the introduction was seen.
		this.sceneObj.gameObject.SetActive(false);

		// ここからは更新しない
		this.enabled = false;

		// 初回起動フラグを操作する
		PlayerPrefs.SetInt(PrefKeys.hasSeenIntroduction, 1);
	}

}
