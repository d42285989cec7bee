/*
 * Builds and shows the level-up screen: a row of building images taken from the game field and a
 * crowd of residents sized by population. Start caches the Image children of three building lines
 * and hides them. setupBuildings then activates one free image per occupied field slot it visits
 * and gives it the sprite for that block's type and level. The first EnterScene creates a pool of
 * 18 residents; each entry shows a population-based number of them at random positions, ordered so
 * that higher ones draw behind. The next-target text is hidden when deadlines are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;
using Mathf = UnityEngine.Mathf;

public class LevelUpPromotionSceneManager : SingletonMonoBehaviour<LevelUpPromotionSceneManager> {
	[SerializeField]
	protected SlideInSceneObjController sceneObj;
	[SerializeField]
	protected GameFieldController gameField;
	[SerializeField]
	protected GameObject[] buildingLines;	// 街並みの、一行分のオブジェクト
	[SerializeField]
	protected GameObject residentPrehab;	// 住人のプレハブ
	[SerializeField]
	protected Transform residentRoot;	// 住人を配置している親の親

	[SerializeField]
	protected GameObject nextTargetLabel;
	[SerializeField]
	protected Text nextTargetText;
	[SerializeField]
	protected Text achievedText;

	// 街並みの画像のメモ(高速化のため)
	protected Image[][] buildingImages;

	// 住人のリスト
	protected ResidentController[] residents;

	// リソースをロードされているか
	protected bool isLoaded;

	/// <summary>
	/// Start reads this many entries from buildingLines, so the inspector array needs at least 3.
	/// </summary>
	private const int cMaxLines = 3;
	private const int cMaxBuildings = 20;
	/// <summary>
	/// This is the size of the resident pool and also the cap used in calcNumResidents.
	/// </summary>
	private const int cMaxResidents = 18;

	void Start() {
		this.sceneObj.gameObject.SetActive(true);
		this.sceneObj.Init(false, false, false);

		// buildingLinesには、一行分(１レベル分)のビルレットが親のオブジェクトとして設定されている
		this.buildingImages = new Image[cMaxLines][];
		for (int i = 0; i < cMaxLines; ++i) {
			Image[] images = this.buildingLines[i].GetComponentsInChildren<Image>();
			this.buildingImages[i] = images;
			Debug.Log("buildingImages[i] : " + this.buildingImages[i].Length);
		}
		this.clearBuildingImage();
		this.sceneObj.gameObject.SetActive(false);
	}

	/// <summary>
	/// 住人の表示順(高い場所にあるほど奥)のために用いる比較関数
	/// </summary>
	public static int CompareByY(ResidentController a, ResidentController b) {
		// Sorts ascending by local y, so after sorting the lowest resident comes first.
		if (a.CachedTransform.localPosition.y > b.CachedTransform.localPosition.y) {
			return 1;
		} else if (a.CachedTransform.localPosition.y < b.CachedTransform.localPosition.y) {
			return -1;
		} else {
			return 0;
		}
	}
	/// <summary>
	/// 街並みのリソースをクリアする
	/// </summary>
	void clearBuildingImage() {
		for (int i = 0; i < cMaxLines; ++i) {
			foreach (Image image in this.buildingImages[i]) {
				image.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// 街並みのリソースをGameObject単位で確保する
	/// </summary>
	Image birthBuildingImage() {
		// Scans the lines in order, activates the first inactive image and returns it; once every
		// cached image is active it returns null, and the caller skips that building.
		for (int i = 0; i < cMaxLines; ++i) {
			foreach (Image image in this.buildingImages[i]) {
				if (!image.gameObject.activeSelf) {
					image.gameObject.SetActive(true);
					return image;
				}
			}
		}
		return null;
	}

	void setupBuildings() {
		// All images are hidden first so buildings from a previous entry do not remain.
		this.clearBuildingImage();
		for (int y = 0; y < this.gameField.NumSlotY; ++y) {
			for (int x = 0; x < this.gameField.NumSlotY; ++x) {
				BlockUnitController unit = this.gameField.GetFieldState(y, x);
				if (unit != null) {
					EBlockType buildingType = unit.BlockType;
					int buildingLevel = unit.Level;

					Image image = this.birthBuildingImage();
					if (image != null) {
						image.sprite = GameVariables.Instance.GetBuildingData(buildingType, buildingLevel).sprite;
					}
				}
			}
		}
	}

	/// <summary>
	/// 人口に合わせて住人の人口を決める
	/// </summary>
	int calcNumResidents() {
		// E.g. a population of 1000 gives 3 × 3 = 9 residents and 100000 gives 15, while 10^6 or
		// more reaches the cap of 18; the int cast truncates, so 500 gives 8.
		return Mathf.Min(cMaxResidents, (int)(Mathf.Log10(CityResources.Instance.Population) * 3.0f));
	}

	/// <summary>
	/// 住人をロードする
	/// </summary>
	void loadResidents() {
		this.residents = new ResidentController[cMaxResidents];
		for (int i = 0; i < cMaxResidents; ++i) {
			GameObject residentObj = Object.Instantiate(this.residentPrehab);
			residentObj.transform.SetParent(this.residentRoot);
			residentObj.transform.localScale = Vector3.one;
			this.residents[i] = residentObj.GetComponent<ResidentController>();
			this.residents[i].gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// インスタンスから、住人を非表示にする
	/// </summary>
	void clearResidents() {
		for (int i = 0; i < cMaxResidents; ++i) {
			this.residents[i].gameObject.SetActive(false);
		}
	}

	//--------------------------------------------------
	// 外部に公開している機能
	//--------------------------------------------------
	/// <summary>
	/// シーンに入る
	/// </summary>
	public void EnterScene() {
		// The pool is created once and reused on later entries.
		if (!this.isLoaded) {
			this.loadResidents();
			this.isLoaded = true;
		}

		// 住人を表示する
		this.clearResidents();
		int numResidents = this.calcNumResidents();

		for (int i = 0; i < numResidents; ++i) {
			this.residents[i].gameObject.SetActive(true);
			this.residents[i].SetRandomPos();
		}

		// ソートしてから、深度の高い順にレイアウトデータの先頭側に移動して、深度を逆にする
		System.Array.Sort(this.residents, (ResidentController a, ResidentController b) => CompareByY(a, b));
		// Every resident, active or not, is moved to first sibling in ascending y order, so the
		// highest one ends up first and is drawn behind the rest.
		for (int i = 0; i < this.residents.Length; ++i) {
			this.residents[i].CachedTransform.SetAsFirstSibling();
		}

		// 住人が10人を超えたら、どこかの住人がコノミちゃんになる
		if (numResidents > 10) {
			// Array.Find returns the first active resident in sorted order, which is the lowest
			// one, and only that resident gets the alternate sprite; with more than 10 active
			// residents Find cannot return null.
			System.Array.Find(this.residents, r => r.gameObject.activeSelf).SetKonomiSprite();
		}

		// 達成しましたテキストを表示する
		this.achievedText.text = TranslateManager.Instance.GetText("5001");

		// 次の目標作成支援では、次の目標モードが追加されたので、今回は表示しない
		if (GameVariables.Instance.IsIgnoreDeadline) {
			this.nextTargetText.gameObject.SetActive(false);
			this.nextTargetLabel.SetActive(false);
		} else {
			this.nextTargetText.gameObject.SetActive(true);
			this.nextTargetLabel.SetActive(true);
			this.nextTargetText.text = TranslateManager.Instance.GetText("5000");
		}

		// 街並を表示する
		this.setupBuildings();

		// シーンを表示する
		this.sceneObj.gameObject.SetActive(true);
		this.sceneObj.SlideIn().OnComplete(null);
	}

	/// <summary>
	/// シーンから出る
	/// </summary>
	public void ExitScene() {
		this.sceneObj.SlideOut().OnComplete(() => {
			this.sceneObj.gameObject.SetActive(false);
		});
	}

	public void ExitImmediately() {
		// Skips the slide animation and hides the panel at once.
		this.sceneObj.SlideOutImmediately();
		this.sceneObj.gameObject.SetActive(false);
	}
}
