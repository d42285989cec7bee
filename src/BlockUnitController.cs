/*
 * Drives one colored block on the game field. Update runs a per-frame state machine that calls the
 * handler for the current EState, and changeState only records nextState, so every switch takes
 * effect at the start of the next frame. Neighbor links set from outside decide the base sprite,
 * the borders, the blinking and whether a tap can merge. A merge builds a TreeContainer over the
 * linked group and moves leaf blocks into their parents until only the tapped root remains. The
 * root then fills its experience bar and levels up in steps. Pressing and holding previews the
 * income change through CityResources, and GenerateResource pays out resources and building
 * effects on delayed Invoke calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using ELDETEC;

using Mathf = UnityEngine.Mathf;

public class BlockUnitController:
	MonoBehaviour,
	IBeginDragHandler,
	IDragHandler,
	IEndDragHandler,
	IPointerClickHandler,
	IPointerDownHandler,
	IPointerUpHandler
{
	protected int colorIndex;

	[SerializeField]
	protected GameObject blockPrehab;

	[SerializeField]
	protected Image image;

	[SerializeField]
	protected Image typeIconImage;

	[SerializeField]
	protected CurveAnimator typeIconAnimator;

	[SerializeField]
	protected Image levelImage;

	[SerializeField]
	protected Text levelUpText;

	[SerializeField]
	protected ExperienceBar bar;

	[SerializeField]
	protected Image topBoarder;

	/// <summary>
	/// Cached in Start and resized by applyBoaderShape, like leftBoarderRectTransform.
	/// </summary>
	protected RectTransform topBoarderRectTransform;

	[SerializeField]
	protected Image leftBoarder;

	protected RectTransform leftBoarderRectTransform;

	[SerializeField]
	protected Material levelImageMaterialPrehab;

	/// <summary>
	/// Per-block copy of levelImageMaterialPrehab made in Awake, so setting _ComplementColor0 in
	/// Set changes only this block's level image.
	/// </summary>
	protected Material levelImageMaterial;

	protected BuildingData buildingData;

	/// <summary>
	/// Node of this block in the current merge tree; its Parent holds the block this one moves
	/// into, and its children move into this one.
	/// </summary>
	protected TreeContainer<BlockUnitController> mergeTree;

	protected CanvasGroup canvasGroup;

	protected float pointerDownCounter;

	/// <summary>
	/// Minimum link count for IsMergable; GetLinkList counts the tapped block only when a neighbor
	/// path leads back to it, so a lone block counts 0.
	/// </summary>
	protected const int cMergeThreshold = 2;

	/// <summary>
	/// Reset to 0 when a merge root enters preExperience; updateLevelUp caps it at 2, so the
	/// level-up sound suffix runs from 1 to 3.
	/// </summary>
	protected int levelUpSeCounter;	//!レベルアップ時SE回数カウンタ

	protected static readonly Color cShadeColor = Utils.GetRgbColor(0xC9C9C8FFu);

	/// <summary>
	/// Indexed by the neighbor bitmask from ApplyBaseSprite, 0 to 15; Item1 selects a sprite from
	/// GameVariables.BlockBases and Item2 mirrors the image horizontally.
	/// </summary>
	private static readonly Tuple<int, bool>[] baseSpriteParam = new Tuple<int, bool>[]{
		new Tuple<int, bool>(0, false),
		new Tuple<int, bool>(2, false),
		new Tuple<int, bool>(1, false),
		new Tuple<int, bool>(5, false),
		new Tuple<int, bool>(3, true),
		new Tuple<int, bool>(7, true),
		new Tuple<int, bool>(6, true),
		new Tuple<int, bool>(5, false),
		new Tuple<int, bool>(3, false),
		new Tuple<int, bool>(7, false),
		new Tuple<int, bool>(6, false),
		new Tuple<int, bool>(5, false),
		new Tuple<int, bool>(4, false),
		new Tuple<int, bool>(4, false),
		new Tuple<int, bool>(5, false),
		new Tuple<int, bool>(5, false)
	};

	public EBlockType BlockType
	{
		get{return blockType;}
	}

	public int Level
	{
		get
		{
			return level;
		}
	}

	public int Experience
	{
		get
		{
			return experience;
		}

		set
		{
			experience = value;
		}
	}

	/// <summary>
	/// Size of the group in the last Merge started on this block, the block itself included; four
	/// or more shows the bonus text in preExperience.
	/// </summary>
	public int MergeLinkCount
	{
		get;
		set;
	}

	///! @brief ブロック情報
	public int[] SlotIndex
	{
		get{return slotIndex;}
		set{slotIndex = value;}
	}

	///! @brief 周辺指標
	public int[] StructureGridIndex
	{
		get{return structureGridIndex;}
		set{structureGridIndex = value;}
	}
	
	public Transform CachedTransform{get{return cachedTransform;}}

	public Vector3 position
	{
		get{return cachedTransform.position;}
	}

	public Vector3 localPosition
	{
		get{return cachedTransform.localPosition;}
	}

	public bool IsAnchor{get{return isAnchor;} set{isAnchor = value;}}

	public BlockController BlockCtrl{get{return blockCtrl;}}

	protected enum ELinkForBoarder
	{
		top,
		bottom,
		left,
		right,
		both,
		none
	}

	protected enum EState
	{
		idle,
		dropped,
		merging,
		waitMerge,
		preExperience,
		experience,
		levelup,
		dozer,
		digdig,
		crane,
		waitShowNext,
		showNext
	}
	/// <summary>
	/// Indexed by ETBLR; checkLinkTop and checkLinkLeft read 0 and 1 as top and bottom, and 2 and 3
	/// as left and right. Linking, sprite, border and blink logic all read this array.
	/// </summary>
	protected BlockUnitController[] neighbors = new BlockUnitController[4];

	/// <summary>
	/// Starts at 1; SetLevel raises it to at least the threshold of the level being set.
	/// </summary>
	protected int experience = 1;

	/// <summary>
	/// Multiplier from LinkBonusTable, applied to the root's gained experience in
	/// updatePreExperience.
	/// </summary>
	protected float mergeLinkBonus = 1.0f;

	protected int[] slotIndex = new int[2];

	protected int[] structureGridIndex = new int[2];

	/*! @fn void Update()
		@brief Unityイベント関数
	*/
	protected virtual void Update()
	{
		// stateCounter is incremented before the change check, so on the frame a new state takes
		// effect it is reset to 0, and handlers use stateCounter == 0 as their one-time entry
		// step.
		++stateCounter;
		stateTimer += Time.deltaTime;

		if(state != nextState){
			state = nextState;

			stateCounter = 0;
			stateTimer = 0.0f;

			// Any state change restores the type's base color, which ends a blink pulse left over
			// from the previous state.
			image.color = Colors.blockType[(int)blockType];
		}

		switch(state){
		case EState.idle:
			updateIdle();
			break;
		case EState.dropped:
			updateDropped();
			break;
		case EState.merging:
			updateMerging();
			break;
		case EState.waitMerge:
			updateWaitMerge();
			break;
		case EState.preExperience:
			updatePreExperience();
			break;
		case EState.experience:
			updateExperience();
			break;
		case EState.levelup:
			updateLevelUp();
			break;
		case EState.dozer:
			updateDozer();
			break;
		case EState.digdig:
			Debug.Log("DigDig");
			break;
		case EState.waitShowNext:
			updateWaitShowNext();
			break;
		case EState.showNext:
			updateShowNext();
			break;
		// Crane mode has no per-frame work; dragging is handled by the pointer interface methods.
		case EState.crane:
			break;
		}
	}

	//EState.idle時の実行関数
	private void updateIdle()
	{
		if(stateCounter == 0){
			// Re-enables raycasts on entry so the block can receive taps again.
			canvasGroup.blocksRaycasts = true;
		}
	}

	//EState.dropped時の実行関数
	private void updateDropped()
	{
		if(stateCounter == 0){
			canvasGroup.blocksRaycasts = true;
		}

		blink();
	}

	//EState.merging時の実行関数
	private void updateMerging()
	{
		if(stateCounter == 0){
			mergeTimer = 0.0f;
		}

		// The parent node's block is the destination; it is still alive because a block in
		// waitMerge only moves on once it has no children left.
		var target = mergeTree.Parent.Value;

		// mergeTimer rises by mergeSpeed per second and caps at 1. Lerping from the current
		// position with a growing factor eases the block in; for example, mergeSpeed 2 finishes in
		// about half a second.
		mergeTimer = Mathf.Min(1.0f, mergeTimer + GameVariables.Instance.mergeSpeed * Time.deltaTime);
		cachedTransform.localPosition = ELDETEC.Mathf.Lerp(cachedTransform.localPosition, target.localPosition, mergeTimer);

		if(mergeTimer == 1.0f){
			// The carried amount is the block's own experience plus anything its own children
			// handed to it, and it goes into the parent's addExperience.
			var exp = experience + addExperience;
			target.AddExperience(exp);

			// The parent's waitMerge check on HasChild depends on this removal before it can
			// proceed.
			mergeTree.Remove(this);

			changeState(EState.idle);

			gameField.RemoveDropBlock(this);
			gameField.Invalidate();

			Destroy(gameObject);
		}
	}

	//EState.waitMerge時の実行関数
	private void updateWaitMerge()
	{
		if(stateCounter == 0){
			// Raycasts are turned off so blocks in a running merge ignore taps.
			canvasGroup.blocksRaycasts = false;
		}

		// Waits until every child has merged in. The root then starts the experience gain, while
		// an inner node starts moving into its own parent, so the group collapses from the leaves
		// toward the tapped block.
		if(!mergeTree.HasChild){
			if(mergeTree.Parent == null){
				levelUpSeCounter = 0;
				changeState(EState.preExperience);
			}else{
				GoToMerge();
			}

			SoundManager.Instance.PlaySe("merge");
		}
	}

	//EState.preExperience時の実行関数
	private void updatePreExperience()
	{
		if(stateCounter == 0){
			// Applies the link bonus to the total and keeps only the gain: experience 4,
			// addExperience 6 and bonus 1.5 give ceil(15) - 4 = 11.
			addExperience = (int)(Mathf.Ceil((experience + addExperience) * mergeLinkBonus) - experience);

			// Groups of four or more show the bonus text for just over a second before the gain
			// runs; smaller groups go straight to experience.
			if(MergeLinkCount >= 4){
				SoundManager.Instance.PlaySe("bonus");
				levelUpText.text = TranslateManager.Instance.GetText("1150") + "\nx " + (mergeLinkBonus).ToString();
				levelUpText.gameObject.SetActive(true);
			}else{
				changeState(EState.experience);
			}
		}

		if(stateTimer > 1.0f){
			levelUpText.gameObject.SetActive(false);
			changeState(EState.experience);
		}
	}

	//EState.experience時の実行関数
	private void updateExperience()
	{
		if(stateCounter == 0){
			// Fills only up to the next level's threshold and keeps the rest in addExperience:
			// with threshold 8, experience 4 and gain 11, next_exp is 7, so experience becomes 8
			// and 7 is left for the next round.
			var next_exp = experience + addExperience - getNextLevelExperience();
			if(next_exp >= 0){
				experience = getNextLevelExperience();
			}else{
				experience += addExperience;
			}
			addExperience = Mathf.Max(0, next_exp);//経験値増加分を減算

			SoundManager.Instance.PlaySe("meterUp");

			// The state change waits for the bar animation callback, so the block stays in
			// experience until MoveTo finishes.
			if(IsLevelUpExperience()){
				bar.MoveTo(level, experience, () => {
					changeState(EState.levelup);
				});
			}else{
				bar.MoveTo(level, experience, () => {
					GameSceneManager.Instance.RequestJudgeFinish();
					changeState(EState.dropped);
				});
			}
		}
	}

	//EState.levelup時の実行関数
	private void updateLevelUp()
	{     
		if(stateTimer >= 0.0f){
			SoundManager.Instance.PlaySe("buildingLevelUp" + (levelUpSeCounter + 1));
			// Because of the cap at 2, successive level-ups in one merge play suffixes 1, 2 and 3,
			// and then stay on 3.
			levelUpSeCounter = Mathf.Min(2, levelUpSeCounter + 1);

			typeIconAnimator.Play();

			// The new level comes from the experience just filled, not from level + 1.
			var l = GameVariables.Instance.CalcBuildingLevel(experience);
			Debug.Log("levelup : " + l + "," + experience);
			SetLevel(l);

			levelUpText.gameObject.SetActive(true); //! レベルアップテキスト表示

			//経験値増加分を加算
			if(addExperience > 0){
				// Leftover gain loops back to experience, so one merge can climb several levels
				// through repeated experience and levelup rounds.
				changeState(EState.experience);
			}else{
				changeState(EState.dropped);
			}

			// The field is invalidated because linking, sprites and borders all compare levels.
			gameField.Invalidate();
		}
	}

	//EState.Dozer時の実行関数
	private void updateDozer()
	{

	}

	//EState.waitShowNext時の実行関数
	private void updateWaitShowNext()
	{
		// After 0.8 seconds of pressing, the income preview is shown; releasing earlier returns to
		// dropped through OnPointerUp.
		if(stateTimer > 0.8f){
			changeState(EState.showNext);
		}

		blink();
	}

	///! @brief マージ時の経験値を計算して返します
	/*
	    @param (l_merged) リンクしているブロック
		@return マージ時の経験値
	*/
	private int calcExperienceOnMerged(List<BlockUnitController> l_merged)
	{       
		int calc_exp = 0;

		foreach(var l in l_merged){
			calc_exp += l.Experience;
		}

		// Indexed by the number of linked blocks found, and the product is truncated: three blocks
		// of 4 experience with bonus 1.5 give 18.
		var bonus = GameVariables.Instance.LinkBonusTable[l_merged.Count];
		calc_exp = (int)(calc_exp * bonus);

		Debug.Log("merged_exp : " + calc_exp + "," + bonus);

		return calc_exp;	
	}

	//EState.showNext時の実行関数
	private void updateShowNext()
	{
		if(stateCounter == 0){	//! 次ステートへ移動になった
			//! このブロックからつながっているブロックを取得
			List<BlockUnitController> l = new List<BlockUnitController>();
			GetLinkList(this, ref l);

			//! つながっているブロックの経験値を加算
			int exp = calcExperienceOnMerged(l);

			//! 収入の計算
			int total_income = 0;
			// For a level-up, the income of the level the group would reach is looked up via
			// GetUsingBuilding; otherwise the current building's income is used.
			if(isLevelUpExperience(exp)){
				//! この時点ではレベルアップしていないので、このデータは間違っている
				var building_level = GameVariables.Instance.CalcBuildingLevel(exp);
				total_income = getTotalIncome(BuildingData.Datas[GameVariables.Instance.GetUsingBuilding(blockType, building_level)]);
			}else{
				total_income = getTotalIncome(buildingData);
			}

			// At least 1, so an isolated block still subtracts its own income once.
			var link_amount = Mathf.Max(1, l.Count);	//! 確定で得られる収入
			var incomes = gameField.GetCurrentIncomes();//! 現在の収入を取得
			// Adds the difference between the projected income and what the linked blocks earn
			// now: current income 2, three linked blocks and projected income 4 give 4 - 6 = -2.
			// Houses change population; other types change their mapped resource.
			if(BlockType == EBlockType.house){
				incomes.popuration += total_income - GetTotalIncome() * link_amount;
			}else{
				incomes.cityRes[(int)GameVariables.BlockTypeToCityRes(this.BlockType)] += total_income - GetTotalIncome() * link_amount;
			}

			//収入反映
			CityResources.Instance.SetNextPopulation(incomes.popuration);
			for(int i=0;i<(int)ECityRes.num;++i){
				CityResources.Instance.SetNextRes((ECityRes)i, incomes.cityRes[i]);
			}
		}

		blink();
	}

	public bool IsLevelUpExperience()
	{
		return isLevelUpExperience(Experience);
	}

	///! @brief マージ時のツリー情報を登録します
	/*
	    @param (tree) マージツリー
	*/
	public void SetMergeTree(TreeContainer<BlockUnitController> tree)
	{
		mergeTree = tree;
	}

	/*! @fn void isLevelUpExperience(int exp)
		@brief レベルアップする経験値と等しいか返します
		@params exp 経験値
		@result ブール値
		@retval true レベルアップする経験値
		@retval false レベルアップしない経験値
	*/
	private bool isLevelUpExperience(int exp)
	{
		// True only when exp maps to a higher level than the current one; an equal or lower level
		// gives false.
		return level < GameVariables.Instance.CalcBuildingLevel(exp);
	}

	protected int uniqId;

	protected static int uniqIdCounter = 0;

	protected EState state;

	protected EState nextState;

	protected int stateCounter;

	protected float stateTimer;


	//! EStateを変更する
	private void changeState(EState next_state)
	{
		// Only records the request; Update applies it at the start of the next frame, so the
		// current handler finishes and the last call in a frame wins.
		nextState = next_state;
	}

	protected int neighborsCount;

	protected EBlockType blockType;

	protected int level;

	protected int addExperience;

	protected Transform cachedTransform;

	protected bool isAnchor;

	protected Shadow shadow;

	private Vector3 cDefaultShadowDist = new Vector3(20.0f, -20.0f, 0.0f);

	protected BlockController blockCtrl;	//!ドラッグ挙動管理

	protected GameFieldController gameField;

	private BlockUnitController mergeTarget;

	protected float mergeTimer;	//!マージ時間の割合

	/*! @fn void Awake()
		@brief Unityイベント関数
	*/
	private void Awake()
	{
		stateCounter = 0;
		stateTimer = 0.0f;
		state = EState.idle;
		nextState = EState.idle;

		cachedTransform = this.transform;

		// The shadow is added at runtime, and applyBaseSprite mirrors its x offset together with
		// the image.
		shadow = image.gameObject.AddComponent<Shadow>();	
		shadow.effectColor = new Color(0.0f, 0.0f, 0.0f, 0.25f);
		shadow.effectDistance = new Vector2(cDefaultShadowDist.x, cDefaultShadowDist.y);

		canvasGroup = GetComponent<CanvasGroup>();
		// Raycasts stay off until the block is dropped or enters idle.
		canvasGroup.blocksRaycasts = false;

		// Runs before Set assigns the type, so it uses the default blockType value; Set calls
		// SetLevel again with the real type.
		SetLevel(0);
		mergeLinkBonus = 1.0f;
		addExperience = 0;
		levelUpSeCounter = 0;

		neighborsCount = 0;

		// The static counter gives each block a distinct id, used in ToString and therefore in the
		// GameObject name.
		uniqId = uniqIdCounter++;

		levelImageMaterial = GameObject.Instantiate(levelImageMaterialPrehab);
	}

	/*! @fn void Start()
		@brief Unityイベント関数
	*/
	private void Start()
	{
		// applyBoaderShape uses these cached transforms, so ApplyBoarder with a non-null neighbor
		// must not run before Start.
		topBoarderRectTransform = topBoarder.GetComponent<RectTransform>();
		leftBoarderRectTransform = leftBoarder.GetComponent<RectTransform>();

		levelImage.material = levelImageMaterial;
	}

	/*! @fn void SetDozerMode()
		@brief 見た目をデンスモード変更
	*/
	public void SetDozerMode()
	{
		changeState(EState.dozer);
	}

	/*! @fn void SetCraneMode()
		@brief 見た目をクレーンモードに変更
	*/
	public void SetCraneMode()
	{
		changeState(EState.crane);
	}

	/*! @fn void SetNormalMode()
		@brief 見た目を通常モードに変更
	*/
	public void SetNormalMode()
	{
		changeState(EState.dropped);
	}

	/*! @fn void Dropped()
		@brief ドロップしたことを知らせる
	*/
	public void Dropped()
	{
		changeState(EState.dropped);
		// Raycasts are enabled at once instead of waiting for the next Update to apply the dropped
		// state.
		canvasGroup.blocksRaycasts = true;
	}

	///! @brief マージ可能な状態か返す
	/*
		@return ブール値
		@retval true マージ可能
		@retval false マージ不可能
	*/
	public bool IsMergable()
	{
		// Needs at least two blocks reached by GetLinkList and a level below the maximum.
		return GetLinkCount() >= cMergeThreshold && !IsMaxLevel();
	}

	///! @brief 最大レベルか返す
	/*
		@return ブール値
		@retval true 最大レベル
		@retval false 最大レベルでない
	*/
	public bool IsMaxLevel()
	{
		return level == GameVariables.cMaxBuildingLevel;
	}

	/*! @fn int GetLinkCount()
		@brief 繋がっているブロックの数を数える
		@return 繋がっているブロックの数。
	*/
	public int GetLinkCount()
	{
		var l = new List<BlockUnitController>();
		GetLinkList(this, ref l);
		return l.Count;
	}

	/*! @fn void GetLinkList(BlockUnitController block, ref List<BlockUnitController> list)
		@brief block から繋がっているブロックの情報を取得
	*/
	public static void GetLinkList(BlockUnitController block, ref List<BlockUnitController> list)
	{
		// Depth-first walk over non-null neighbors. The Contains check stops cycles, and the
		// starting block is added only if a neighbor path leads back to it. It follows neighbors
		// as stored, without calling IsLinkable.
		for(int i=0;i<4;++i){
			var n = block.neighbors[i];
			if(n != null && !list.Contains(n)){
				list.Add(n);
				GetLinkList(n, ref list);
			}
		}
	}

	public static void CreateMergeTree(BlockUnitController block, ref TreeContainer<BlockUnitController> root_tree, ref TreeContainer<BlockUnitController> add_tree)
	{
		// Each block gets the node it was reached from; newly reached neighbors become children of
		// that node, and root_tree.Contains keeps any block from appearing twice.
		block.SetMergeTree(add_tree);
		for(int i=0;i<4;++i){
			BlockUnitController n = block.neighbors[i];
			if(n != null && !root_tree.Contains(n)){
				var next_add_tree = add_tree.Add(n);
				CreateMergeTree(n, ref root_tree, ref next_add_tree);
			}
		}
	}

	/*! @fn void ApplyBaseSprite()
		@brief ブロック下地画像を適切な画像に切り替えます．
		@note 注意：この関数は呼び出し時点の周辺情報を基に画像を切り替えます．
	*/
	public void ApplyBaseSprite()
	{
		// Bit i is set for each neighbor at the same level, whatever its type. Matching top and
		// left neighbors give 1 + 4 = 5, which selects sprite 7, mirrored, from baseSpriteParam.
		var param_index = 0;
		var param_counter = 0;
		for(int i=0;i<4;++i){
			if(neighbors[i] != null && neighbors[i].Level == level){
				param_index += 1 << i;
				++param_counter;
			}
		}
		// Records how many bits were set.
		neighborsCount = param_counter;
		applyBaseSprite(param_index);
	}

	public void applyBaseSprite(int param_index)
	{
		var param = baseSpriteParam[param_index];
		image.sprite = GameVariables.Instance.BlockBases[param.Item1];
		image.transform.localScale = new Vector3(param.Item2 ? -1.0f : 1.0f, 1.0f, 1.0f);	//画像反転
		shadow.effectDistance = new Vector2(cDefaultShadowDist.x * (param.Item2 ? -1.0f : 1.0f), cDefaultShadowDist.y);	//影の方向も反転
	}

	/*! @fn void ApplyBoarder(BlockUnitController top, BlockUnitController left)
		@brief ブロックに境界線を表示
	*/
	public void ApplyBoarder(BlockUnitController top, BlockUnitController left)
	{
		//! ボーダーの表示オフ
		topBoarder.gameObject.SetActive(false);
		// Both borders start hidden on each call, so this must be rerun whenever neighbors or
		// levels change.
		leftBoarder.gameObject.SetActive(false);

		//! 自分がマージ不可能状態かを判定
		if(top != null && top.BlockType == BlockType && !IsLinkable(top, this)){
			//! 左上に表示
			topBoarder.gameObject.SetActive(true);
		}
		// For a same-type neighbor, IsLinkable fails only when the levels differ or that neighbor
		// is at the maximum level.
		if(left != null && left.BlockType == BlockType && !IsLinkable(left, this)){
			//! 右上に表示
			leftBoarder.gameObject.SetActive(true);
		}

		applyBoaderShape(top, left);
	}


	public void applyBoaderShape(BlockUnitController top, BlockUnitController left)
	{
		// The default length is 192 and centered. Both sides linked gives 256; one linked side
		// gives 224 shifted 16 toward that side.
		if(top != null){
			var elfb = checkLinkTop(top);
			float left_pos = 0.0f;
			float length = 192.0f;
			switch(elfb){
			case ELinkForBoarder.both:
				length = 256.0f;
				break;
			case ELinkForBoarder.left:
				left_pos -= 16.0f;
				length = 224.0f;
				break;
			case ELinkForBoarder.right:
				left_pos += 16.0f;
				length = 224.0f;
				break;
			}

			var sizeDelta = topBoarderRectTransform.sizeDelta;
			var pos       = topBoarderRectTransform.localPosition;
			sizeDelta.x = length;
			pos.x = left_pos;
			topBoarderRectTransform.sizeDelta      = sizeDelta;
			topBoarderRectTransform.localPosition = pos;
		}

		if(left != null){
			var elfb = checkLinkLeft(left);
			// The left border follows the same rule vertically, around a base y of 28.
			float top_pos = 28.0f;
			float length = 192.0f;
			switch(elfb){
			case ELinkForBoarder.both:
				length = 256.0f;
				break;
			case ELinkForBoarder.top:
				top_pos += 16.0f;
				length = 224.0f;
				break;
			case ELinkForBoarder.bottom:
				top_pos -= 16.0f;
				length = 224.0f;
				break;
			}

			var sizeDelta = leftBoarderRectTransform.sizeDelta;
			var pos       = leftBoarderRectTransform.localPosition;
			sizeDelta.y = length;
			pos.y = top_pos;
			leftBoarderRectTransform.sizeDelta      = sizeDelta;
			leftBoarderRectTransform.localPosition = pos;
		}
	}

	/*! @fn ELinkForBoarder checkLinkTop(BlockUnitController top)
		@brief ボーダーの水平状態を求める
	*/
	protected ELinkForBoarder checkLinkTop(BlockUnitController top)
	{
		// A side counts as linked only when both this block and the block above have a neighbor on
		// that side.
		bool left_link = top.neighbors[2] != null && neighbors[2] != null;
		bool right_link = top.neighbors[3] != null && neighbors[3] != null;

		if(left_link && right_link){
			return ELinkForBoarder.both;
		}
		else if(left_link){
			return ELinkForBoarder.left;
		}
		else if(right_link){
			return ELinkForBoarder.right;
		}
		return ELinkForBoarder.none;
	}

	/*! @fn ELinkForBoarder checkLinkLeft(BlockUnitController left)
		@brief ボーダーの垂直状態を求める
	*/
	protected ELinkForBoarder checkLinkLeft(BlockUnitController left)
	{
		bool top_link = left.neighbors[0] != null && neighbors[0] != null;
		bool bottom_link = left.neighbors[1] != null && neighbors[1] != null;

		if(top_link && bottom_link){
			return ELinkForBoarder.both;
		}
		else if(top_link){
			return ELinkForBoarder.top;
		}
		else if(bottom_link){
			return ELinkForBoarder.bottom;
		}
		return ELinkForBoarder.none;
	}

	///! @brief 隣接ブロックを設定
	/*
		@param (tblr) 方向
		@param (b)    対象のブロック情報
	*/
	public void SetNeighbor(ETBLR tblr, BlockUnitController b)
	{
		neighbors[(int)tblr] = b;
	}

	///! @brief 隣接ブロック情報をすべて削除
	public void ClearNeighbors()
	{
		for(int i=0;i<4;++i){
			neighbors[i] = null;
		}
	}

	/*! @fn void GoToMerge()
		@brief マージステートへ移行
	*/
	public void GoToMerge()
	{
		changeState(EState.merging);
	}

	/*! @fn void GoToWaitMerge()
		@brief マージ待機ステートへ移行
	*/
	public void GoToWaitMerge()
	{
		changeState(EState.waitMerge);
	}

	/*! @fn static void mergeTo(TreeContainer<BlockUnitController> tree)
		@brief 再帰的なツリーに沿ってマージのステートを移行
	*/
	private static void mergeTo(TreeContainer<BlockUnitController> tree)
	{
		// The root and inner nodes wait for their children and only leaves start moving, so
		// merging runs from the edges inward.
		if(tree.Parent == null){
			tree.Value.GoToWaitMerge();
		}else if(tree.CountChildren == 0){
			tree.Value.GoToMerge();
		}else{
			tree.Value.GoToWaitMerge();
		}

		foreach(var child in tree.GetChildren()){
			mergeTo(child);
		}
	}

	[ContextMenu("Merge")]
	public void Merge()
	{
		// The tapped block is the root, so the whole group ends up in it.
		var root_tree = new TreeContainer<BlockUnitController>(this);
		CreateMergeTree(this, ref root_tree, ref root_tree);
		mergeTo(root_tree);

		// CountAllChildren + 1 is the group size including the root; four blocks use
		// LinkBonusTable[4].
		var bonus = GameVariables.Instance.LinkBonusTable[root_tree.CountAllChildren + 1];
		SetMergeLinkBonus(bonus);

		//! マージカウントを増やす
		MergeLinkCount = root_tree.CountAllChildren + 1;
		GameVariables.Instance.IncrementMergeCount();
	}

	/*! @fn void SetGameField(GameFieldController game_field)
		@brief ブロックエリアクラスを設定
	*/
	public void SetGameField(GameFieldController game_field)
	{
		gameField = game_field;
	}

	/*! @fn void Set(EBlockType t, int l)
		@brief セット関数
		@param (t) ブロックタイプ
		@param (l) ブロックレベル
	*/
	public void Set(EBlockType t, int l)
	{
		blockType = t;
		// The level image outline and both borders take the type's color; the borders multiply it
		// by cShadeColor.
		image.color = Colors.blockType[(int)blockType];

		levelImageMaterial.SetColor("_ComplementColor0", Colors.outline[(int)blockType]);

		SetLevel(l);

		// The GameObject name comes from ToString as type_level_id.
		this.name = ToString();

		topBoarder.color = cShadeColor * Colors.blockType[(int)t];
		leftBoarder.color = cShadeColor * Colors.blockType[(int)t];
	}

	/*! @fn void SetLevel(int l)
		@brief ブロックにレベルを設定
		@param (l) ブロックレベル
	*/
	public void SetLevel(int l)
	{
		level = l;
		// The shown level is one higher than the stored zero-based level.
		levelUpText.text = "Lv. " + (level + 1);

		//! 経験値の対応の誤差が生じた時の保険
		if(experience <= GameVariables.Instance.LevelExperienceTable[l]){
			experience = GameVariables.Instance.LevelExperienceTable[l];
		}

		//! 経験値ゲージの反映
		bar.Set(level, Experience);

		//! 建物レベル画像の反映
		levelImage.sprite = GameVariables.Instance.BuildingLevelSprites[level];

		//! 建物画像の反映
		buildingData = GameVariables.Instance.GetBuildingData(blockType, level);
		GameVariables.Instance.SetBuildingOpen(buildingData.productId, true);	//ブロックレベルに対応する建物レア度をオープン
		typeIconImage.sprite = buildingData.sprite;
	}

	/*! @fn void InvalidateBuilding()
		@brief 建物情報を仕様状況を見て更新する
	*/
	public void InvalidateBuilding()
	{
		// Unlike SetLevel, this picks the building through GetUsingBuilding and neither raises
		// experience nor marks a building open.
		buildingData = BuildingData.Datas[GameVariables.Instance.GetUsingBuilding(blockType, level)];
		typeIconImage.sprite = buildingData.sprite;
	}

	/*! @fn void SetMergeLinkBonus(float bonus)
		@brief マージボーナスを設定
	*/
	public void SetMergeLinkBonus(float bonus)
	{
		mergeLinkBonus = bonus;
	}

	/*! @fn void AddExperience(int exp)
		@brief 獲得経験値を足す
		@param (exp) 経験値
	*/
	public void AddExperience(int exp)
	{
		// Accumulates, so several children merging into one parent add up before it runs its
		// experience step.
		addExperience += exp;
	}

	/*! @fn int getNextLevelExperience()
		@brief 次のレベルの経験値を取得
	*/
	private int getNextLevelExperience()
	{
		// Threshold for reaching level + 1, read from LevelExperienceTable.
		return GameVariables.Instance.LevelExperienceTable[level+1];
	}

	/*! @fn void SetBlockController(BlockController block_ctrl)
		@brief ブロックコントローラーを設定
	*/
	public void SetBlockController(BlockController block_ctrl)
	{
		blockCtrl = block_ctrl;
	}

	/*! @fn void SetEnableShadow(bool enable)
		@brief イメージの影の表示をオンオフ
	*/
	public void SetEnableShadow(bool enable)
	{
		shadow.enabled = enable;
	}

	public int[] CalcSlotIndex(GameFieldController field)
	{
		// Converts to field-local space and shifts by half the field, so column 0 is at the left
		// edge and row 0 at the top. With cell size 100 and NumSlotX 4, local x -150 gives
		// floor(50/100) = 0.
		var local_pos = field.CachedTransform.InverseTransformPoint(position);

		float GRID_SIZE = BlockController.cSize;
		int grid_x = (int)Mathf.Floor((local_pos.x + GRID_SIZE * field.NumSlotX / 2.0f) / GRID_SIZE);
		int grid_y = (int)Mathf.Floor((GRID_SIZE * field.NumSlotY / 2.0f - local_pos.y) / GRID_SIZE);
		return new int[]{grid_x, grid_y};
	}

	///! @brief リンクするブロックか判定する
	/*
	    （自身が最大レベルでない）（かつ）（ブロックタイプが等しい）（かつ）（レベルが等しい）
	*/
	public static bool IsLinkable(BlockUnitController a, BlockUnitController b)
	{
		if(a == null){
			return false;
		}

		if(b == null){
			return false;
		}

		// Only a is checked for maximum level, but since the levels must match, this covers b too.
		return a.level != GameVariables.cMaxBuildingLevel && a.blockType == b.blockType && a.level == b.level;
	}

	public bool IsCraneMode()
	{
		return state == EState.crane;
	}

	public bool IsDropped()
	{
		return state == EState.dropped;
	}

	///! 合計収入を取得
	public int GetTotalIncome()
	{
		return getTotalIncome(buildingData);
	}

	///! 合計収入を取得
	protected static int getTotalIncome(BuildingData d)
	{
		// Base income doubles per level, so level 3 earns 8; a genResource building with genRate
		// 0.5 adds 4 for a total of 12.
		var income = getIncomeWithoutBuildingEffect(d.level);
		var income_bonus = getBonusIncome(d);

		return income + income_bonus;
	}

	///! ボーナス込みの収入を取得
	protected static int getBonusIncome(BuildingData d)
	{
		int income_bonus = 0;
		//! 追加効果で資源を生成する場合、資源量増加させる
		if (d.effect == EBuildingEffect.genResource) {
			income_bonus = (int)(d.genRate * getIncomeWithoutBuildingEffect(d.level));
		}
		return income_bonus;
	}

	///! ボーナスの無い収入を取得
	protected static int getIncomeWithoutBuildingEffect(int _level)
	{
		return (int)Mathf.Pow(2.0f, _level);
	}

	//! レベルアップ時のスケール拡縮イベント通知
	public void OnCompleteLevelUpTextEffect()
	{
		levelUpText.gameObject.SetActive(false);
	}

	//! リソースを生成
	public void GenerateResource()
	{
		// 演出
		CityResGenEffectManager.Instance.BirthIcon(blockType, transform.position, getIncomeWithoutBuildingEffect(level));

		// n秒後文字生えた時点でリソース加算
		Invoke("generateResource", GameVariables.Instance.waitAppearTextGenRes);

		//! 建物効果発動確率
		//! ダイヤ
		if (buildingData.effect == EBuildingEffect.genDiamond) {
			// Diamonds appear with probability genRate, since the float Random.Range call returns
			// a value from 0 to 1.
			var result = UnityEngine.Random.Range(0.0f, 1.0f);
			if (buildingData.genRate >= result) {
				Invoke("birthDiamondEffect", 0.5f);
				Invoke("generateDiamond", GameVariables.Instance.waitAppearTextGenRes + 0.5f);
			}
		}
		//! ボーナスリソース
		else if (buildingData.effect == EBuildingEffect.genResource) {
			// Invoke looks methods up by name, so renaming these private handlers breaks the
			// delayed calls without a compile error. Each effect fires 0.5 seconds ahead of its
			// payout.
			Invoke("birthBonusResourceEffect", 0.5f);
			Invoke("generateBonusResource", GameVariables.Instance.waitAppearTextGenRes + 0.5f);
		}
	}

	/*! @fn void blink()
    @brief 必要なブロックを点滅させる
    */
	private void blink()
	{
		// Sums the experience of every linked block without the link bonus, and pulses only when
		// that total would raise this block's level.
		var link = new List<BlockUnitController>();
		BlockUnitController.GetLinkList(this, ref link);

		//! レベルアップ可能かどうか
		int total_link_exp = 0; //(Experienceが0)

		foreach(var l in link){
			total_link_exp += l.Experience;
		}

		//! 元の色
		Color origin_color = Colors.blockType[(int)blockType];

		//! レベルアップ可能だったら
		if(isLevelUpExperience(total_link_exp)){
			//! 色の役
			float phase = 2.1991148f;

			//! 色の値
			float value = Mathf.Cos(Time.time * phase);

			//! 色の差
			float color_cof = 1.2f;

			// Color.Lerp clamps its factor, so half of each cosine cycle holds the base color and
			// the other half brightens up to 1.2 times it.
			image.color = Color.Lerp(origin_color, origin_color * color_cof, value);
		}else{
			image.color = origin_color;
		}
	}


	///! 合計収入からボーナスを抜いたリソースを作る
	private void generateResource()
	{
		// Base income only; the genResource bonus is paid separately by generateBonusResource.
		var income = getIncomeWithoutBuildingEffect(level);
		generateResource(income);
	}

	///! ボーナス収入分のリソースを作る
	private void generateBonusResource()
	{
		var income = getBonusIncome(buildingData);
		generateResource(income);
	}

	///! ボーナスの収入演出
	private void birthBonusResourceEffect()
	{
		CityResGenEffectManager.Instance.BirthIcon(blockType, transform.position, getBonusIncome(buildingData));
	}

	///! ダイヤ生成演出
	private void birthDiamondEffect()
	{
		// 演出
		CityResGenEffectManager.Instance.BirthDiamondIcon(transform.position, buildingData.genDiamond);
	}

	///! ダイヤ生成
	private void generateDiamond()
	{
		int gen_diamond = buildingData.genDiamond;
		GameVariables.Instance.AddNumDiamond(gen_diamond);
	}

	//! リソースを生成
	private void generateResource(int amount)
	{
		// Block types not listed here produce nothing.
		switch(blockType){
		case EBlockType.house:
			//成長していく国力
			CityResources.Instance.AddPopulation(amount);
			break;
		case EBlockType.shop:
			CityResources.Instance.Add(ECityRes.coin, amount);
			break;
		case EBlockType.forest:
			CityResources.Instance.Add(ECityRes.wood, amount);
			break;
		case EBlockType.factory:
			CityResources.Instance.Add(ECityRes.screw, amount);
			break;
		}
	}

	//! ボーナス収入分のリソースを作る
	private void generateResourceForBonus(int amount)
	{
		// Houses give the full amount to each of coin, wood and screw.
		if(blockType == EBlockType.house){
			CityResources.Instance.Add(ECityRes.coin, amount);
			CityResources.Instance.Add(ECityRes.wood, amount);
		    CityResources.Instance.Add(ECityRes.screw, amount);
		}else{
			generateResource(amount);
		}
	}

	/*! @fn void SetEnableDisplayExpBar(bool enable)
		@brief 経験値バー表示をオンオフ
	*/
	public void SetEnableDisplayExpBar(bool enable)
    {
        bar.gameObject.SetActive(enable);
    }

	#region InterfaceImplements
	//-----------------
	// I/F
	//-----------------
	public void OnBeginDrag(PointerEventData eventData){
        Debug.Log("Begin Drag : ");
		// Only crane mode starts a drag. The base sprite resets to the unlinked shape, a drag
		// prefab is built for this block, and the block leaves the field's drop list before the
		// event is forwarded.
		if(IsCraneMode()){
			applyBaseSprite(0);
			SoundManager.Instance.PlaySe("craneCatch");

			//Dragするプレハブを生成
			Instantiate(blockPrehab).GetComponent<BlockController>().Create(this, gameField);

			//! 選択したので、ただのブロック置き場のデータから消す
			gameField.RemoveDropBlock(this);

			//! ドラッグオブジェクトの制御スクリプトに渡す
			blockCtrl.OnBeginDrag(eventData);

			//! クレーンの先端を合わせる
			GameSceneManager.Instance.CraneFishing(cachedTransform.position);
		}
    }

	public void OnDrag(PointerEventData eventData) {
		// Drag events are forwarded only after a BlockController has been set.
		if(blockCtrl == null){
			return;
		}
		blockCtrl.OnDrag(eventData);

		if(IsCraneMode()){
			GameSceneManager.Instance.SetCranePosition(cachedTransform.position);
		}
    }
    public void OnEndDrag(PointerEventData eventData) {
		if(blockCtrl == null){
			return;
		}
		blockCtrl.OnEndDrag(eventData);
    }

    public virtual void OnPointerClick(PointerEventData event_data) {

		// OnPointerUp only requests dropped and Update applies it later, so the click from a tap
		// still sees waitShowNext; removing that state here would stop taps from merging.
		if (state != EState.dropped && state != EState.dozer && state != EState.crane && state != EState.waitShowNext) {
			return;
		}

		// ブロック捨て状態
        if (state == EState.dozer) {
			// In dozer mode a tap plays the pick animation and its callback destroys the block;
			// digdig is not in the accepted list, so further taps are ignored meanwhile.
			GameSceneManager.Instance.GoToIdle();

			SystemManager.Instance.SetEnableTouchBlock(true);

			//! ドラッグ不能にする
			GameSceneManager.Instance.PickelDigDig(cachedTransform.position, () =>
			{
				Destroy(this.gameObject);
				gameField.RemoveDropBlock(this);
				applyBaseSprite(0);

				SystemManager.Instance.SetEnableTouchBlock(false);
			});

			changeState(EState.digdig);

			return;
		} else if (state == EState.crane || !IsMergable()) {
			return;
		}
		Merge();
    }

	public virtual void OnPointerDown(PointerEventData event_data) {
		if (state == EState.dozer || state == EState.crane) {
			return;
		}
		// Holding starts the income preview timer in waitShowNext.
		changeState(EState.waitShowNext);
    }
	
	public virtual void OnPointerUp(PointerEventData event_data) {
        if (state == EState.dozer || state == EState.crane) {
            return;
        }
		pointerDownCounter = 0f;	//12/25 50秒経過でゲームオーバーになるのを防ぐため、0固定中
		// Clears the preview values set by updateShowNext.
		CityResources.Instance.ClearNexts();
        changeState(EState.dropped);
    }
    #endregion

	public override string ToString()
    {
        return this.BlockType.ToString() + "_" + level + "_" + uniqId;
    }

	[ContextMenu("Dump")]
	public void Dump()
    {
        Debug.Log(this + ", state:" + state + ", exp:" + experience);
	}
}
