/*
 * The game's shared values: inspector timings and flags, the balance tables (building experience,
 * link bonus, purchase costs, city level targets, deadlines, level-up rewards), the level maths,
 * the running game's counters and flags, rank names, the sprite sets, and everything kept across
 * launches in PlayerPrefs under PrefKeys (best score, first launch, play count, diamonds, opened
 * buildings, the building in use per type and level, city history and the no-ads purchase).
 */
using UnityEngine;
using ELDETEC;
using Mathf = UnityEngine.Mathf;

/// <summary>
/// Scene singleton holding the inspector tuning values, the static balance tables, the counters of
/// the game in progress and thin accessors over PlayerPrefs; the per-game counters live only in
/// memory, while every value under PrefKeys outlasts a restart.
/// </summary>
public class GameVariables : SingletonMonoBehaviour<GameVariables> {

	//--------------------------------------------------
	// インスペクタで調整する値
	//--------------------------------------------------
	public float	waitMerge					= 1.5f;	//!< マージ開始から日が進むまで
	public float	waitExpense					= 0.5f;	//!< 支払いの演出時間
	public float	waitIncome					= 2.0f;	//!< 収入の演出時間 (waitAppearTextGenRes + 0.5 より長く)
	public float	waitAppearTextGenRes		= 1.0f;	//!< 生産アイコンが出てから資源が加算されるまで
	public float	mergeSpeed					= 4.0f;	//!< マージで寄っていく速さ (1秒あたりの割合)
	public float	durationIconEffectAnim		= 0.4f;	//!< 生産アイコンが浮き上がる時間
	public float	durationIconEffectAnimWait	= 0.2f;	//!< 浮き上がってから飛ぶまで
	public float	durationIconEffectMove		= 0.4f;	//!< 資源表示まで飛ぶ時間
	public bool		isSendPlayRecord			= true;	//!< プレイ記録を送る (デバッグビルドのみ)
	public bool		isDebugAdShip				= false;	//!< 広告船をすぐ出す

	/// <summary>
	/// Serialized but protected, so the scene can set it while other code reads it only through
	/// FirstResAmount.
	/// </summary>
	[SerializeField]
	protected int	firstResAmount	= 10;	//!< 開始時の各資源量

	//--------------------------------------------------
	// スプライト (シーンで設定する)
	//--------------------------------------------------
	[SerializeField]
	protected Sprite[]	resIcons;				//!< EBlockType 順: 人, コイン, 木, ネジ
	[SerializeField]
	protected Sprite[]	bagSprites;				//!< EBagType 順 (none は使わない)
	[SerializeField]
	protected Sprite[]	blockBases;				//!< ブロック下地 8種
	[SerializeField]
	protected Sprite[]	buildingLevelSprites;	//!< 建物レベル表示 10段階
	[SerializeField]
	protected Sprite[]	itemIcons;				//!< EItemType 順
	[SerializeField]
	protected Sprite[]	secretarySprites;		//!< 秘書 (0:目閉じ 1:通常 2,3:口パク)
	[SerializeField]
	protected Sprite[]	peopleSprites;			//!< 住人
	[SerializeField]
	protected Sprite	peopleKonomiSprite;		//!< 住人 (コノミちゃん)

	/// <summary>
	/// These getters return the serialized arrays themselves, not copies, so writing into an
	/// element changes the sprite every other reader sees.
	/// </summary>
	public Sprite[] ResIcons { get { return resIcons; } }
	public Sprite[] BagSprites { get { return bagSprites; } }
	public Sprite[] BlockBases { get { return blockBases; } }
	public Sprite[] BuildingLevelSprites { get { return buildingLevelSprites; } }
	public Sprite[] ItemIcons { get { return itemIcons; } }
	public Sprite[] SecretarySprites { get { return secretarySprites; } }

	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so any index from 0 to Length - 1 can
	/// come back; the array needs at least one sprite.
	/// </summary>
	public Sprite GetRandomPeopleSprite() {
		return peopleSprites[UnityEngine.Random.Range(0, peopleSprites.Length)];
	}

	public Sprite GetPeopleKonomiSprite() {
		return peopleKonomiSprite;
	}

	//--------------------------------------------------
	// テーブル
	//--------------------------------------------------
	public const int cMaxBuildingLevel	= 9;
	/// <summary>
	/// cityLevelUpTable, deadLineTable and levelUpRewardTable each hold 19 entries, indices 0 to
	/// 18, so any level CalcLevel returns indexes them directly.
	/// </summary>
	public const int cMaxCityLevel		= 18;

	//! 建物レベルごとの累計経験値 (1ユニット1から、同じレベル2つで次のレベル)
	protected static readonly int[] levelExperienceTable = new int[] {
		1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024,
	};

	//! 繋がった数ごとの経験値倍率 (4つ以上で1つ増えるごとに +0.2、添字は盤面全体のマス数まで)
	protected static readonly float[] linkBonusTable = createLinkBonusTable(GameFieldController.cNumSlotX * GameFieldController.cNumSlotY);

	//! 建物の種類ごとに払う資源 (coin, wood, screw) の基本量。自分の作る資源は払わない
	protected static readonly int[,] basePurchaseCost = new int[,] {
		{ 1, 1, 1 },	// house
		{ 0, 1, 1 },	// shop
		{ 1, 0, 1 },	// forest
		{ 1, 1, 0 },	// factory
	};

	//! [type][level][res] : 基本量 x 2^level x (1 + level/2)
	protected static readonly int[][][] purchaseCostTable = createPurchaseCostTable();

	//! 街レベルごとの次の目標人口 (最後は10万人)
	protected static readonly int[] cityLevelUpTable = new int[] {
		10, 25, 50, 80, 120, 180, 270, 400, 600, 900,
		1300, 2000, 3000, 4500, 7000, 11000, 17000, 30000, CityResources.cGoalPopulation,
	};

	//! 街レベルごとの目標の期限 (日)
	protected static readonly int[] deadLineTable = new int[] {
		15, 30, 50, 70, 85, 105, 125, 145, 170, 200,
		225, 255, 290, 325, 370, 430, 490, 600, 900,
	};

	//! レベルアップ報酬の資源量 (到達したレベル - 1 が添字)
	protected static readonly int[] levelUpRewardTable = new int[] {
		10, 10, 15, 15, 20, 30, 30, 40, 60, 80,
		100, 150, 200, 300, 400, 500, 800, 1000, 1500,
	};

	//! ランク名のテキストキー (人口で0-4、10万人到達後は日数で5-7)
	protected static readonly string[] rankNameKeys = new string[] {
		"5200", "5201", "5202", "5203", "5204", "5205", "5206", "5207",
	};

	public int[] LevelExperienceTable { get { return levelExperienceTable; } }
	public float[] LinkBonusTable { get { return linkBonusTable; } }
	public int[][][] PurchaseCostTable { get { return purchaseCostTable; } }
	public int[] CityLevelUpTable { get { return cityLevelUpTable; } }
	public int[] DeadLineTable { get { return deadLineTable; } }
	public int[] LevelUpRewardTable { get { return levelUpRewardTable; } }
	public int FirstResAmount { get { return firstResAmount; } }

	/// <summary>
	/// The table has max_link + 1 entries so a link count can index it directly, from 0 up to every
	/// cell of the board; 0 to 3 links give 1.0, 4 give 1.2, 6 give 1.6.
	/// </summary>
	protected static float[] createLinkBonusTable(int max_link) {
		var table = new float[max_link + 1];
		for (int n = 0; n <= max_link; ++n) {
			table[n] = 1.0f + 0.2f * Mathf.Max(0, n - 3);
		}
		return table;
	}

	/// <summary>
	/// Reads basePurchaseCost, which must stay declared above purchaseCostTable: static
	/// initializers run in textual order, and a field declared later would still be null here. The
	/// result is indexed [type][level][res] for levels 0 to cMaxBuildingLevel.
	/// </summary>
	protected static int[][][] createPurchaseCostTable() {
		int num_type = basePurchaseCost.GetLength(0);
		int num_res = basePurchaseCost.GetLength(1);
		var table = new int[num_type][][];
		for (int t = 0; t < num_type; ++t) {
			table[t] = new int[cMaxBuildingLevel + 1][];
			for (int l = 0; l <= cMaxBuildingLevel; ++l) {
				table[t][l] = new int[num_res];
				// l / 2.0f is float division, so odd levels add a half step; for a base cost of 1,
				// level 0 gives 1, level 1 gives 2 x 1.5 = 3, level 2 gives 4 x 2 = 8, level 3
				// gives 8 x 2.5 = 20 and level 9 gives 512 x 5.5 = 2816, while a base of 0 stays 0
				// at every level.
				float scale = Mathf.Pow(2.0f, l) * (1.0f + l / 2.0f);
				for (int r = 0; r < num_res; ++r) {
					// Ceil turns the float product into a whole amount, rounding any fraction up.
					table[t][l][r] = (int)Mathf.Ceil(basePurchaseCost[t, r] * scale);
				}
			}
		}
		return table;
	}

	//--------------------------------------------------
	// 今のゲームの状態
	//--------------------------------------------------
	protected int	cityLevel;
	protected int	turn			= 1;
	protected int	mergeCount;
	protected bool	isUseEnhancedBuilding;
	protected bool	isFirstLaunch;

	public int CityLevel {
		get { return cityLevel; }
		set { cityLevel = value; }
	}

	public int Turn { get { return turn; } }
	public int MergeCount { get { return mergeCount; } }

	public bool IsIgnoreDeadline { get; set; }			//!< 期限切れ後に続行中
	public bool IsIgnore100000people { get; set; }		//!< 10万人達成後に続行中
	public int Over100000Day { get; set; }				//!< 10万人に達した日
	public int OverDeadlinePopulation { get; set; }		//!< 期限切れ時の人口

	protected override void Awake() {
		base.Awake();
		// A device with no saved key reads the default 1 and counts as a first launch; the key is
		// set to 0 at once, so only this launch keeps true in isFirstLaunch.
		isFirstLaunch = PlayerPrefs.GetInt(PrefKeys.firstLaunch, 1) == 1;
		PlayerPrefs.SetInt(PrefKeys.firstLaunch, 0);
	}

	public void ResetCityLevel() { cityLevel = 0; }
	public void ResetTurn() { turn = 1; }
	public void SetTurn(int t) { turn = t; }
	public void IncrementTurn() { ++turn; }
	public void ResetMergeCount() { mergeCount = 0; }
	public void IncrementMergeCount() { ++mergeCount; }

	public bool IsUseEnhancedBuilding() { return isUseEnhancedBuilding; }
	public void SetIsUseEnhancedBuilding(bool is_use) { isUseEnhancedBuilding = is_use; }
	public void ResetIsUseEnhancedBuilding() { isUseEnhancedBuilding = false; }

	//--------------------------------------------------
	// レベル計算
	//--------------------------------------------------
	//! 人口から街レベルを求める
	public int CalcLevel(int population) {
		int level = 0;
		// Counts the targets already reached, stopping at cMaxCityLevel: population 60 passes 10,
		// 25 and 50 but not 80, giving level 3, and from 30000 on the result is 18 whatever the
		// population.
		while (level < cMaxCityLevel && population >= cityLevelUpTable[level]) {
			++level;
		}
		return level;
	}

	//! 経験値から建物レベルを求める
	public int CalcBuildingLevel(int exp) {
		int level = 0;
		// Compares with the next level's entry: exp 1 gives 0, exp 2 gives 1, exp 5 passes 2 and 4
		// but not 8, giving 2; the cap makes 512 or more give 9, so the last entry, 1024, is never
		// read.
		while (level < cMaxBuildingLevel && exp >= levelExperienceTable[level + 1]) {
			++level;
		}
		return level;
	}

	public int GetNextLevelPopulation() {
		// cityLevel must lie in 0 to 18 for this and the methods below to index the tables.
		return cityLevelUpTable[cityLevel];
	}

	//! 今のレベルの目標までの進み具合 (0-1)
	public float GetPopulationRate(int population) {
		int prev = cityLevel > 0 ? cityLevelUpTable[cityLevel - 1] : 0;
		int next = cityLevelUpTable[cityLevel];
		// Progress runs from the previous target, 0 at level 0, to the current one; at level 2,
		// with targets 25 and 50, population 40 gives 15 / 25 = 0.6, and Clamp01 holds populations
		// outside that span to 0 or 1.
		return Mathf.Clamp01((float)(population - prev) / (next - prev));
	}

	public int GetLeftDaysForDeadline() {
		// Level 0 has deadline 15, so on day 10 five days are left; past the deadline the result
		// stays 0 instead of going negative.
		return Mathf.Max(0, deadLineTable[cityLevel] - turn);
	}

	//! 期限の日を過ぎた
	public bool IsGameOverTurn() {
		// Strictly greater, so the deadline day itself is still played: at level 0, day 15 returns
		// false and day 16 true.
		return turn > deadLineTable[cityLevel];
	}

	public string GetRankName(int population, int day) {
		int rank;
		if (population < CityResources.cGoalPopulation) {
			// Integer maths spreads levels 0 to 18 over ranks 0 to 4: levels 0-3 give 0, level 4
			// gives 20 / 19 = 1, level 18 gives 90 / 19 = 4.
			rank = CalcLevel(population) * 5 / (cMaxCityLevel + 1);
		}
		else {
			// Past the goal the day is measured against the last deadline, 900: up to day 540
			// gives rank 7, up to day 720 rank 6, later rank 5.
			float rate = (float)day / deadLineTable[cMaxCityLevel];
			rank = rate <= 0.6f ? 7 : (rate <= 0.8f ? 6 : 5);
		}
		return TranslateManager.Instance.GetText(rankNameKeys[rank]);
	}

	/// <summary>
	/// Maps each producing building to the resource it makes; any type not listed, house included,
	/// comes back as ECityRes.num.
	/// </summary>
	public static ECityRes BlockTypeToCityRes(EBlockType t) {
		switch (t) {
		case EBlockType.shop:		return ECityRes.coin;
		case EBlockType.forest:		return ECityRes.wood;
		case EBlockType.factory:	return ECityRes.screw;
		default:					return ECityRes.num;	// 人は資源ではない
		}
	}

	/// <summary>
	/// The default branch sends screw and any other value, ECityRes.num included, to factory.
	/// </summary>
	public static EBlockType CityResToBlockType(ECityRes r) {
		switch (r) {
		case ECityRes.coin:		return EBlockType.shop;
		case ECityRes.wood:		return EBlockType.forest;
		default:				return EBlockType.factory;
		}
	}

	//--------------------------------------------------
	// 建物
	//--------------------------------------------------
	protected static int defaultBuildingId(EBlockType t, int level) {
		// Gives each type a run of cMaxBuildingLevel + 1 = 10 consecutive ids: a type whose value
		// is 2 at level 3 gets 23.
		return (int)t * (cMaxBuildingLevel + 1) + level;
	}

	public BuildingData GetBuildingData(EBlockType t, int level) {
		return BuildingData.Datas[GetUsingBuilding(t, level)];
	}

	public int GetUsingBuilding(EBlockType t, int level) {
		// The key is usingBuilding followed by the default id; with no saved choice the default id
		// itself comes back, so an untouched slot uses its default building.
		return PlayerPrefs.GetInt(PrefKeys.usingBuilding + defaultBuildingId(t, level), defaultBuildingId(t, level));
	}

	public void SetUsingBuilding(EBlockType t, int level, int product_id) {
		PlayerPrefs.SetInt(PrefKeys.usingBuilding + defaultBuildingId(t, level), product_id);
	}

	public void SetUsingDefaultBuilding(EBlockType t, int level) {
		SetUsingBuilding(t, level, defaultBuildingId(t, level));
	}

	//! ストアの建物をどこかで使う設定にしている
	public bool IsExistEnhancedBuilding() {
		// Walks every enum value from house to factory inclusive at each level 0 to 9 and stops at
		// the first slot whose choice differs from its default.
		for (int t = (int)EBlockType.house; t <= (int)EBlockType.factory; ++t) {
			for (int l = 0; l <= cMaxBuildingLevel; ++l) {
				if (GetUsingBuilding((EBlockType)t, l) != defaultBuildingId((EBlockType)t, l)) {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsBuildingOpen(int product_id) {
		return PlayerPrefs.GetInt(PrefKeys.buildingOpen + product_id, 0) == 1;
	}

	public void SetBuildingOpen(int product_id, bool is_open) {
		PlayerPrefs.SetInt(PrefKeys.buildingOpen + product_id, is_open ? 1 : 0);
	}

	//--------------------------------------------------
	// 保存される値
	//--------------------------------------------------
	public bool IsFirstLaunch { get { return isFirstLaunch; } }

	public int BestScore {
		get { return PlayerPrefs.GetInt(PrefKeys.bestScore, 0); }
		set { PlayerPrefs.SetInt(PrefKeys.bestScore, value); }
	}

	public int IncrementPlayCount() {
		int count = PlayerPrefs.GetInt(PrefKeys.playCount, 0) + 1;
		PlayerPrefs.SetInt(PrefKeys.playCount, count);
		return count;
	}

	public int NumDiamond { get { return PlayerPrefs.GetInt(PrefKeys.numDiamond, 0); } }

	public void AddNumDiamond(int num) {
		// Adds to the saved count; a negative num takes diamonds away.
		PlayerPrefs.SetInt(PrefKeys.numDiamond, NumDiamond + num);
	}

	//! 終わった街を履歴に加える (1行に1つ)
	public void AddHistory(GameStateData data) {
		string history = PlayerPrefs.GetString(PrefKeys.cityHistory, "");
		// The whole history is one string that grows by one line per finished city, each line the
		// comma-separated form from ConvertToString.
		PlayerPrefs.SetString(PrefKeys.cityHistory, history + data.ConvertToString() + "\n");
	}

	//! 広告削除と報酬2倍の購入済み (購入が完了したときだけ保存される)
	public bool IsPurchasedNoAdsAndTwice {
		get { return PlayerPrefs.GetInt(PrefKeys.purchaseProduct0, 0) == 1; }
	}
}
