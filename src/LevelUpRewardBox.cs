/*
 * A clickable reward box on the level-up reward screen. LevelUpRewardSceneManager fills it through
 * Set and closes it. A click shows the open image, spawns an icon with the amount 200 units above
 * the box, and closes the balloon, which makes every box untouchable. It also records the reward
 * and plays sounds. One second later, finishReward exits the scene and only then adds the resource
 * and the extra item rewards.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// クリックして開けて、報酬を得る箱
/// </summary>
public class LevelUpRewardBox : MonoBehaviour, IPointerClickHandler {
	// Inspector
	[SerializeField]
	private CanvasGroup canvasGroup;
	[SerializeField]
	private GameObject openImage;
	[SerializeField]
	private GameObject closeImage;

	// メンバ
	protected ECityRes rewardType;	// 報酬の種類
	protected int rewardAmount;	// 報酬の数

	void Start() {
		this.activateCloseImage();
		this.SetTouchable(false);
	}

	/// <summary> 箱の挙動切り替え用 </summary>
	public void SetTouchable(bool enable) {
		// Only raycast blocking is switched; the look of the box does not change.
		this.canvasGroup.blocksRaycasts = enable;
	}

	//--------------------------------------------------
	// 内部処理
	//--------------------------------------------------
	/// <summary> クリックされた時の挙動 </summary>
	protected void open() {
		this.activateOpenImage();

		// 種類ごとにアイコンのスプライトを変えて、アイコンのオブジェクトを作る
		EBlockType t = GameVariables.CityResToBlockType(this.rewardType);
		// TransformVector turns the local 200-unit offset into world space, so the offset follows
		// the box's scale and rotation.
		Vector3 offset = this.transform.TransformVector(new Vector3(0, 200, 0));
		CityResGenEffectManager.Instance.BirthIconWithNumText(t, this.transform.position + offset, this.rewardAmount);

		// バルーンを閉じる
		LevelUpRewardSceneManager.Instance.CloseBalloon();

		// プレイレポートに報酬を登録する
		PlayRecordManager.Instance.SetLevelReward(GameVariables.Instance.CityLevel, this.rewardType, this.rewardAmount);

		// 音を鳴らす
		ELDETEC.SoundManager.Instance.PlaySe("paka");
		ELDETEC.SoundManager.Instance.PlaySe("presentGet");

		// 終了処理の登録
		this.Invoke("finishReward", 1.0f);
	}
	/// <summary> 報酬加算処理 </summary>
	protected void addReward() {
		CityResources.Instance.Add(this.rewardType, this.rewardAmount);

		// ここで、次に作るアイテムが見えるように、作る数を増やす
		GameSceneManager.Instance.AddItemRewards();
	}
	/// <summary> シーンを抜ける処理 </summary>
	protected void finishReward() {
		// シーンを抜ける
		LevelUpRewardSceneManager.Instance.ExitScene();
		// The reward is added right after ExitScene starts, one second after the click, so
		// resources change while the scene slides out.
		this.addReward();
	}

	//--------------------------------------------------
	// 外部から使われる
	//--------------------------------------------------
	public void Close() {
		// 画像を切り替える
		this.activateCloseImage();
	}

	protected void activateCloseImage() {
		this.closeImage.SetActive(true);
		this.openImage.SetActive(false);
	}

	protected void activateOpenImage() {
		this.closeImage.SetActive(false);
		this.openImage.SetActive(true);
	}

	//--------------------------------------------------
	// アクセサ
	//--------------------------------------------------
	public void Set(ECityRes r, int a) {
		this.rewardType = r;
		this.rewardAmount = a;
	}

	//--------------------------------------------------
	// コールバック
	//--------------------------------------------------
	public virtual void OnPointerClick(PointerEventData event_data) {
		this.open();
	}
}
