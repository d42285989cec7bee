/*
 * Runs the level-up reward screen with a set of boxes whose resource types are shuffled on each
 * entry. EnterScene fills the boxes before the slide-in and makes them touchable only once it
 * completes, together with opening the balloon and starting lip sync. A box click calls
 * CloseBalloon, which blocks further clicks. The box later calls ExitScene, which fires
 * CloseCallback before hiding the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ELDETEC;
using Mathf = UnityEngine.Mathf;

/// <summary>
/// レベルアップ報酬受け取りシーン
/// 
/// 三種のレアリティの違う褒美がシャッフルされて、
/// 選ぶたびに中身が変わらないようになる
/// </summary>
public class LevelUpRewardSceneManager : SingletonMonoBehaviour<LevelUpRewardSceneManager> {
	[SerializeField]
	protected SlideInSceneObjController sceneObj;
	[SerializeField]
	protected LevelUpRewardBox[] boxes;	// 報酬の箱
	[SerializeField]
	protected BalloonController balloon;
	[SerializeField]
	protected SecretaryController secretary;

	// コールバック
	public UnityEvent CloseCallback;

	// プロパティ
	public bool IsActive {
		get {
			return this.sceneObj.gameObject.activeSelf;
		}
	}

	void Start() {
		this.sceneObj.gameObject.SetActive(true);
		this.sceneObj.Init(false, false, false);
		this.sceneObj.gameObject.SetActive(false);
	}

	//--------------------------------------------------
	// 内部処理
	//--------------------------------------------------
	/// <summary> 報酬をシャッフルして、それぞれの箱に登録する </summary>
	protected void setRandom(int level) {
		ECityRes[] rewards = new ECityRes[]{
			ECityRes.coin,
			ECityRes.wood,
			ECityRes.screw,
		};
		// Shuffling coin, wood and screw gives each box a different type; the loop reads
		// rewards[i], so there can be at most three boxes.
		Utils.Shuffle<ECityRes>(ref rewards);

		for (int i = 0; i < this.boxes.Length; ++i) {
			// Every box gets the same amount from the table; only the type differs.
			this.boxes[i].Set(rewards[i], GameVariables.Instance.LevelUpRewardTable[level]);
			this.boxes[i].Close();
		}
	}

	//--------------------------------------------------
	// 外部に公開している機能
	//--------------------------------------------------
	/// <summary> 押せるかを設定する </summary>
	public void SetBoxTouchable(bool enable) {
		for (int i = 0; i < this.boxes.Length; ++i) {
			this.boxes[i].SetTouchable(enable);
		}
	}

	public void CloseBalloon() {
		this.balloon.Close();
		this.SetBoxTouchable(false);
	}

	//--------------------------------------------------
	// シーン切り替え
	//--------------------------------------------------
	[ContextMenu("EnterScene")]
	public void EnterScene() {
		this.sceneObj.gameObject.SetActive(true);
		// The table index is CityLevel minus one, so level 1 uses index 0; Max keeps a level of 0
		// from giving a negative index.
		this.setRandom(Mathf.Max(0, GameVariables.Instance.CityLevel - 1));
		this.sceneObj.SlideIn().OnComplete(() => {
			this.balloon.Open();
			this.secretary.StartLipSync();
			this.SetBoxTouchable(true);
		});
	}
	[ContextMenu("ExitScene")]
	public void ExitScene() {
		this.sceneObj.SlideOut().OnComplete(() => {
			// 終了コールバックを起こす
			this.CloseCallback.Invoke();

			this.sceneObj.gameObject.SetActive(false);
		});
	}

}
