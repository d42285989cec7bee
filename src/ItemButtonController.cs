/*
 * Drives one item shop button whose price grows with each use: the price is 5 × 1.5^useCount,
 * truncated, so it is 5, 7, 11 and 16 for counts 0 to 3. Every frame, Update checks the price
 * against coin, wood and screw, and for the crane type also checks that the game field is not
 * filled. It then enables the button or greys it out through its CanvasGroup. OnClick starts the
 * item's action in GameSceneManager, subtracts the price from all three resources and raises the
 * count; Undo reverses this, and Clear resets the count and stops the blink.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテムボタンの挙動
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class ItemButtonController : MonoBehaviour {
	// Inspector
	protected CanvasGroup canvasGroup;
	[SerializeField]
	protected Text priceText;
	[SerializeField]
	private EItemType itemType;	// 種類
	[SerializeField]
	protected Text addStockEffect;
	[SerializeField]
	protected GameObject blinkObj;

	// メンバ
	private Button button;	// アイテムに登録しているボタン
	private int price; // 現在の値段
	private int useCount;	// 使用回数

	/// <summary>
	/// Update recomputes this from scratch every frame, so a value set from outside lasts only
	/// until the next frame.
	/// </summary>
	public bool IsPurchasable { get; set; }
	// ボタンが押せるか
	public bool IsClickable {
		get {
			return this.canvasGroup.blocksRaycasts;
		}
	}
	public int UseCount {
		get {
			return this.useCount;
		}
		set {
			this.useCount = value;
		}
	}


	void Start() {
		this.canvasGroup = GetComponent<CanvasGroup>();

		// ボタンを設定する
		this.button = GetComponent<Button>();

		// 値段を更新する
		this.updatePrice();
	}

	/// <summary>
	/// 値段の更新
	/// </summary>
	public void UpdatePrice() {
		this.updatePrice();
	}

	/// <summary>
	/// アンドゥされたら、実行カウンターを１戻し、値段を変更する
	/// </summary>
	public void Undo() {
		// The count is lowered before the price is recomputed so the refund equals what was paid:
		// at useCount 1 the price is 7, and after undo the count is 0, so 5 is returned for each
		// resource.
		this.useCount--;
		this.updatePrice();

		// 資源を戻す
		CityResources.Instance.Add(ECityRes.coin, this.price);
		CityResources.Instance.Add(ECityRes.wood, this.price);
		CityResources.Instance.Add(ECityRes.screw, this.price);
	}

	/// <summary>
	/// 点滅
	/// </summary>
	public void StartBlink() {
		this.blinkObj.SetActive(true);
	}

	//--------------------------------------------------
	// 内部処理
	//--------------------------------------------------
	/// <summary>
	/// 停止する
	/// </summary>
	public void StopBlink() {
		this.blinkObj.SetActive(false);
	}

	/// <summary>
	/// 値段の更新
	/// </summary>
	private void updatePrice() {
		// 値段の計算(仕様書参照)
		this.price = (int)(5.0f * Mathf.Pow(1.5f, this.useCount));
		this.priceText.text = this.price.ToString();
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void Clear() {
		// 使用回数をリセットし、値段を戻す
		this.useCount = 0;
		this.updatePrice();

		// 点滅をやめて、ボタンを押せるようにする
		this.StopBlink();
	}

	public void Update() {
		//--------------------------------------------------
		// 購入できるか判定する
		// 購入できない条件：
		// ・三つの資源が足りない
		//--------------------------------------------------
		this.IsPurchasable = true;
		// Any one resource below the price blocks purchase, because a click spends the same amount
		// of all three.
		if (this.price > CityResources.Instance.Coin) { this.IsPurchasable = false; }
		if (this.price > CityResources.Instance.Wood) { this.IsPurchasable = false; }
		if (this.price > CityResources.Instance.Screw) { this.IsPurchasable = false; }

		// 行動の条件を判定する
		bool cond = this.IsPurchasable;
		if (this.itemType == EItemType.crane) {
			// クレーンは、何かブロックが置かれていたら置けない
			cond = cond && !GameSceneManager.Instance.IsGameFieldFilled();
		}

		this.SetEnable(cond);
	}

	/// <summary> 箱の挙動切り替え用 </summary>
	public void SetEnable(bool enable) {
		this.canvasGroup.blocksRaycasts = enable;
		this.canvasGroup.alpha = enable ? 1.0f : 0.5f; // 透明度は0.5
	}

	//--------------------------------------------------
	// コールバック
	//--------------------------------------------------
	/// <summary> ボタンがクリックされた時のコールバック </summary>
	public void OnClick() {
		ELDETEC.SoundManager.Instance.PlaySe("click");

		PlayRecordManager.Instance.PushItemCount(this.itemType, GameVariables.Instance.Turn);

		// 種類毎の処理に移る
		switch (this.itemType) {
		case EItemType.crane: GameSceneManager.Instance.GoToCrane(); break;
		case EItemType.dozer: GameSceneManager.Instance.GoToDozer(); break;
		}

		// 使用したので、値段を消費する
		CityResources.Instance.Add(ECityRes.coin, -this.price);
		CityResources.Instance.Add(ECityRes.wood, -this.price);
		CityResources.Instance.Add(ECityRes.screw, -this.price);

		// 使用回数をカウントし、金額を更新する
		this.useCount++;
		// Recomputing after the increment shows the price of the next use; the deduction above
		// used the old price.
		this.updatePrice();
	}
}
