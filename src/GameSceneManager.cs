/*
 * Runs one game session as a frame-driven state machine: public calls and callbacks request a
 * state, and each Update applies it and runs that state's per-frame handler. A placed block goes
 * through IncrementTurn, then the expense state, then the income state (resources and level
 * check), then either the level-up screens or idle. Idle judges whether the game has ended and
 * gives play hints. The ending path runs through confetti to either the continue dialog or
 * finished and the result screen. After each turn the whole board, stock, resources and
 * random-draw state are snapshotted into GameStateData, which is written to PlayerPrefs for resume
 * and kept one step back for undo.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;
using Mathf = UnityEngine.Mathf;

public class GameSceneManager : SingletonMonoBehaviour<GameSceneManager>
{
	protected enum EState
	{
		sleep,
		idle,
		merge,
		backToPrev,
		expense,
		income,
		levelUpCheck,
		levelUp,
		crane,
		undo,
		dozer,
		confetti,
		continueSelect,
		finished,
		result
	}

	[SerializeField]
	protected GameFieldController gameField;

	[SerializeField]
	protected StockFieldController stockField;

	[SerializeField]
	protected Text levelText;

	[SerializeField]
	protected GameObject finishedTextEffect;

	[SerializeField]
	protected GameObject finishReasonTextEffect;

	[SerializeField]
	protected ItemButtonController[] itemButtons;

	[SerializeField]
	protected Text turnText;

	[SerializeField]
	protected Text deadlineText;

	[SerializeField]
	protected ProceedStockButtonController proceedCtrl;

	[SerializeField]
	protected UndoButtonController undoCtrl;

	[SerializeField]
	protected CraneController craneCtrl;

	[SerializeField]
	protected PickelController pickelCtrl;

	[SerializeField]
	protected Text timeText;

	protected BlockController purchasedBlock;

	protected EFinishReason finishReason;

	protected bool isRequestJudgeFinish;

	protected GameStateData prevGameStateData;

	protected GameStateData currGameStateData;

	/// <summary>
	/// Current state and the state requested by changeState. The switch happens at the start of the
	/// next Update, so a request made during a handler takes effect one frame later.
	/// </summary>
	protected EState state;

	protected EState nextState;

	/// <summary>
	/// Frames and seconds spent in the current state. Both are reset to 0 on the frame a new state
	/// starts, which is why handlers run their entry actions under stateCounter == 0.
	/// </summary>
	protected int stateCounter;

	protected float stateTimer;

	public EFinishReason FinishReason => finishReason;

	protected override void Awake()
	{
		base.Awake();
		stateCounter = 0;
		stateTimer = 0f;
		state = EState.sleep;
		nextState = EState.sleep;
	}

	[ContextMenu("ResetGame")]
	public void ResetGame(bool read_resume)
	{
		state = EState.sleep;
		nextState = EState.sleep;
		Clear();
		bool is_resumed = false;
		if (read_resume)
		{
			is_resumed = readResumedData();
		}
		if (!is_resumed)
		{
			Create();
		}
		else
		{
			// readGameState already set the judge flag. This delayed request raises it again
			// shortly afterwards.
			Invoke("RequestJudgeFinish", 0.05f);
		}
		gameField.UpdateFieldState();
		Debug.Assert(stockField.CurrStockArray != null);
		SaveCurrentState();
		PlayRecordManager.Instance.SetPlayCount(GameVariables.Instance.IncrementPlayCount());
		undoCtrl.SetEnable(enable: false);
	}

	private void Update()
	{
		// The counter is bumped before the state check, so a fresh state sees stateCounter 0 on
		// its first frame and 1 on its second.
		stateCounter++;
		stateTimer += Time.deltaTime;
		if (state != nextState)
		{
			state = nextState;
			stateCounter = 0;
			stateTimer = 0f;
		}
		// sleep, levelUpCheck and result have no case, so they do nothing per frame until another
		// state is requested.
		switch (state)
		{
		case EState.idle:
			updateIdle();
			break;
		case EState.merge:
			updateMerge();
			break;
		case EState.backToPrev:
			updateBackToPrev();
			break;
		case EState.expense:
			updateExpense();
			break;
		case EState.income:
			updateIncome();
			break;
		case EState.levelUp:
			updateLevelUp();
			break;
		case EState.crane:
			updateCrane();
			break;
		case EState.undo:
			updateUndo();
			break;
		case EState.dozer:
			updateDozer();
			break;
		case EState.confetti:
			updateConfetti();
			break;
		case EState.continueSelect:
			updateContinueSelect();
			break;
		case EState.finished:
			updateFinished();
			break;
		}
		blinkTurnText();
		// Refreshes the clock on every state's first frame and every 60th frame after that.
		if (stateCounter % 60 == 0)
		{
			System.DateTime now = System.DateTime.Now;
			timeText.text = now.ToString("HH:mm");
		}
	}

	private void changeState(EState next_state)
	{
		nextState = next_state;
	}

	/// <summary>
	/// Entry re-enables input on both fields. After that the state only acts when a judge request
	/// is pending: it either ends the game or updates the hint blinking, then clears the request.
	/// </summary>
	private void updateIdle()
	{
		if (stateCounter == 0)
		{
			gameField.SetBlocksRaycasts(blocksRaycasts: true);
			stockField.SetBlocksRaycasts(b: true);
			gameField.SetNormalMode();
			turnText.text = TranslateManager.Instance.GetText("3000");
		}
		if (isRequestJudgeFinish)
		{
			if (isFinished())
			{
				// A success gets confetti, a cheer, a record of the turn it was reached on and a 5
				// s music fade. Every other ending gets a 3 s fade.
				float fade_time = 5f;
				if (finishReason == EFinishReason.successed)
				{
					ConfettiManager.Instance.Emit();
					SoundManager.Instance.PlaySe("cheer");
					GameVariables.Instance.Over100000Day = GameVariables.Instance.Turn;
				}
				else
				{
					fade_time = 3f;
				}
				SoundManager.Instance.StopFadeIntroLoopBgm(fade_time);
				// History records only real runs, where neither the deadline nor the population
				// goal was switched off.
				if (!GameVariables.Instance.IsIgnore100000people && !GameVariables.Instance.IsIgnoreDeadline)
				{
					GameStateData data = calcCurrGameStateData();
					GameVariables.Instance.AddHistory(data);
				}
				changeState(EState.confetti);
			}
			else
			{
				// The hints mirror the escape routes checked by isFinished's cantDrop rule. The
				// proceed button blinks when only the next stock can be bought. When nothing fits
				// and nothing can merge, it also blinks if the next stock would fit, and the crane
				// item blinks if a merge could be made possible. The dozer item blinks whenever it
				// can be bought in that situation.
				bool play_blink_item = false;
				bool play_blink_dozer = false;
				bool play_blink_next = false;
				if (proceedCtrl.IsClickable() && !stockField.IsPurchasable() && stockField.IsNextPurchasable())
				{
					play_blink_next = true;
				}
				if (!isDroppable() && !gameField.IsExistMergableBlock())
				{
					if (itemButtons[0].IsClickable && gameField.IsExistPossibilityOfMerging())
					{
						play_blink_item = true;
					}
					if (itemButtons[1].IsPurchasable)
					{
						play_blink_dozer = true;
					}
					if (isNextDroppable())
					{
						play_blink_next = true;
					}
				}
				if (play_blink_next)
				{
					proceedCtrl.StartBlink();
				}
				else
				{
					proceedCtrl.StopBlink();
				}
				if (play_blink_item)
				{
					itemButtons[0].StartBlink();
				}
				else
				{
					itemButtons[0].StopBlink();
				}
				if (play_blink_dozer)
				{
					itemButtons[1].StartBlink();
				}
				else
				{
					itemButtons[1].StopBlink();
				}
			}
			isRequestJudgeFinish = false;
		}
	}

	/// <summary>
	/// Waits out the merge animation time, then runs the normal turn flow with no purchased block,
	/// so the expense state passes straight through.
	/// </summary>
	private void updateMerge()
	{
		if (stateTimer >= GameVariables.Instance.waitMerge)
		{
			IncrementTurn();
			stockField.RequestSupply();
		}
	}

	/// <summary>
	/// Entered after an undo. It stores the restored state as the current snapshot and writes it to
	/// PlayerPrefs, then returns to idle.
	/// </summary>
	private void updateBackToPrev()
	{
		if (stateCounter == 0)
		{
			SaveCurrentState();
			changeState(EState.idle);
		}
	}

	/// <summary>
	/// Without a purchased block the state is skipped. Otherwise the reference is dropped on entry
	/// and the state lasts waitExpense seconds.
	/// </summary>
	private void updateExpense()
	{
		if (stateCounter == 0)
		{
			if (purchasedBlock == null)
			{
				changeState(EState.income);
			}
			else
			{
				purchasedBlock = null;
			}
		}
		if (stateTimer >= GameVariables.Instance.waitExpense)
		{
			changeState(EState.income);
		}
	}

	private void updateIncome()
	{
		if (stateCounter == 0)
		{
			generateResources();
			// A pending building-settings change from the store is applied here, between turns. It
			// switches enhanced buildings on only when the feature is off and one exists.
			if (!GameVariables.Instance.IsUseEnhancedBuilding() && StoreProductController.IsUseBuildingUpdated)
			{
				StoreProductController.IsUseBuildingUpdated = false;
				if (GameVariables.Instance.IsExistEnhancedBuilding())
				{
					GameVariables.Instance.SetIsUseEnhancedBuilding(is_use: true);
				}
			}
		}
		if (!(stateTimer >= GameVariables.Instance.waitIncome))
		{
			return;
		}
		if (GameVariables.Instance.BestScore < CityResources.Instance.Population)
		{
			GameVariables.Instance.BestScore = CityResources.Instance.Population;
		}
		// CalcLevel maps population to a zero-based level. For example, with CityLevel 2 and a
		// result of 3, levelUp(3) runs and the promotion screen opens. No level-up happens once
		// the maximum level is reached.
		int level = GameVariables.Instance.CalcLevel(CityResources.Instance.Population);
		if (GameVariables.Instance.CityLevel != GameVariables.cMaxCityLevel && GameVariables.Instance.CityLevel < level)
		{
			SoundManager.Instance.PlaySe("cityLevelUp");
			levelUp(level);
			LevelUpPromotionSceneManager.Instance.EnterScene();
			changeState(EState.levelUp);
		}
		else
		{
			stockField.RequestSupply();
			RequestJudgeFinish();
			changeState(EState.idle);
		}
	}

	/// <summary>
	/// After the promotion has run at least 1 s and the reward scene is not showing, it opens the
	/// reward scene. Removing the listeners first keeps exactly one close handler. That handler
	/// restocks, resumes idle and unlocks the slots for the new level.
	/// </summary>
	private void updateLevelUp()
	{
		if (!LevelUpRewardSceneManager.Instance.IsActive && stateTimer >= 1f)
		{
			LevelUpRewardSceneManager.Instance.CloseCallback.RemoveAllListeners();
			LevelUpRewardSceneManager.Instance.CloseCallback.AddListener(delegate
			{
				stockField.RequestSupply();
				LevelUpPromotionSceneManager.Instance.ExitScene();
				GoToIdle();
				gameField.SetActiveSlotsByLevel(GameVariables.Instance.CityLevel);
			});
			LevelUpRewardSceneManager.Instance.EnterScene();
		}
	}

	/// <summary>
	/// Crane mode: the field takes input in crane mode and the stock is locked until the crane is
	/// finished or cancelled.
	/// </summary>
	private void updateCrane()
	{
		if (stateCounter == 0)
		{
			gameField.SetBlocksRaycasts(blocksRaycasts: true);
			gameField.SetCraneMode();
			stockField.SetBlocksRaycasts(b: false);
			craneCtrl.Appear();
		}
	}

	private void updateUndo()
	{
		if (stateCounter == 0)
		{
			gameField.SetBlocksRaycasts(blocksRaycasts: false);
			stockField.SetBlocksRaycasts(b: false);
		}
	}

	public void CraneFishing(Vector3 pos)
	{
		craneCtrl.Fishing();
		craneCtrl.SetPosition(pos);
	}

	public void SetCranePosition(Vector3 pos)
	{
		craneCtrl.SetPosition(pos);
	}

	public void ResetCranePosition()
	{
		craneCtrl.ResetPosition();
	}

	/// <summary>
	/// Cancelling gives back the crane item (itemButtons[0]) before returning to idle. Finishing
	/// keeps it used.
	/// </summary>
	public void CancelCraneFishing()
	{
		itemButtons[0].Undo();
		craneCtrl.DisappearForCancel();
		GoToIdle();
	}

	public void FinishCraneFishing()
	{
		craneCtrl.Disappear();
		GoToIdle();
	}

	/// <summary>
	/// Same setup as the crane, but with the dozer mode and the pickel tool. Cancelling returns
	/// itemButtons[1].
	/// </summary>
	private void updateDozer()
	{
		if (stateCounter == 0)
		{
			gameField.SetBlocksRaycasts(blocksRaycasts: true);
			gameField.SetDozerMode();
			stockField.SetBlocksRaycasts(b: false);
			pickelCtrl.Appear();
		}
	}

	public void CancelDozer()
	{
		itemButtons[1].Undo();
		pickelCtrl.DisappearForCancel();
		GoToIdle();
	}

	public void CancelUndo()
	{
		ItemSceneManager.Instance.ExitScene();
		GoToIdle();
	}

	public void PickelDigDig(Vector3 pos, System.Action finish_callback)
	{
		pickelCtrl.DigDig(pos, finish_callback);
	}

	/// <summary>
	/// Shows the end banner once, choosing the reason text by the numeric value of finishReason, so
	/// the four keys must follow the enum's order. It then waits for the confetti to stop and at
	/// least 3 s to pass.
	/// </summary>
	private void updateConfetti()
	{
		if (stateCounter == 0)
		{
			finishedTextEffect.SetActive(true);
			string[] finish_reason_keys = new string[4] { "3100", "3101", "3102", "3103" };
			finishReasonTextEffect.GetComponent<Text>().text = TranslateManager.Instance.GetText(finish_reason_keys[(int)finishReason]);
		}
		if (!ConfettiManager.Instance.IsEmitting() && stateTimer > 3f)
		{
			// Running out of turns or reaching the goal can be continued. Any other reason goes to
			// finished, after an interstitial unless the no-ads purchase exists.
			if (finishReason == EFinishReason.overTurn)
			{
				changeState(EState.continueSelect);
				return;
			}
			if (finishReason == EFinishReason.successed)
			{
				changeState(EState.continueSelect);
				return;
			}
			if (!GameVariables.Instance.IsPurchasedNoAdsAndTwice)
			{
				AdListener.Instance.ShowInterstitial();
			}
			changeState(EState.finished);
		}
	}

	private void updateContinueSelect()
	{
		if (stateCounter == 0)
		{
			// A successful ending opens the dialog in goalPopulation mode. overTurn opens it in
			// overTurn mode.
			ContinueSceneManager.EMode mode = ((finishReason != EFinishReason.overTurn) ? ContinueSceneManager.EMode.goalPopulation : ContinueSceneManager.EMode.overTurn);
			ContinueSceneManager.Instance.EnterScene(mode);
		}
	}

	/// <summary>
	/// Sends the final play record on entry. After 0.5 s it clears the saved snapshot, so the next
	/// resume finds an empty string and starts a new game, then moves to the result screen.
	/// </summary>
	private void updateFinished()
	{
		if (stateCounter == 0)
		{
			PlayRecordManager.Instance.SetFinal(GameVariables.Instance.CityLevel, CityResources.Instance.Population, CityResources.Instance.Coin, CityResources.Instance.Wood, CityResources.Instance.Screw, gameField, (int)finishReason);
			PlayRecordManager.Instance.SendPlayRecord();
		}
		if (stateTimer >= 0.5f)
		{
			finishedTextEffect.SetActive(false);
			finishReasonTextEffect.SetActive(false);
			PlayerPrefs.SetString(PrefKeys.gameStateData, "");
			SystemManager.Instance.GoToResult();
			changeState(EState.result);
		}
	}

	/// <summary>
	/// level is zero-based: level 0 displays "Lv. 1". It also retunes block draw rates and the next
	/// population target, and records the level reached.
	/// </summary>
	private void levelUp(int level)
	{
		GameVariables.Instance.CityLevel = level;
		levelText.text = "Lv. " + (level + 1);
		if (!GameVariables.Instance.IsIgnoreDeadline)
		{
			deadlineText.text = TranslateManager.Instance.GetText("5010");
		}
		BlockRandomRate.ChangeLevel(level);
		CityResources.Instance.UpdateNextPopulation();
		PlayRecordManager.Instance.SetLevelRecord(level, GameVariables.Instance.Turn, GameVariables.Instance.MergeCount, CityResources.Instance.Coin, CityResources.Instance.Wood, CityResources.Instance.Screw, gameField);
	}

	/// <summary>
	/// Blinks the turn text when fewer than five days are left, faster as the deadline nears. With
	/// 4 days left the speed is 1, so cos repeats every 2 s. With 0 days left the speed is 2.5,
	/// giving a 0.8 s cycle. Color.Lerp clamps t to 0..1, so the negative half of the cosine stays
	/// white.
	/// </summary>
	private void blinkTurnText()
	{
		float[] blink_speeds = new float[5] { 2.5f, 2.25f, 2f, 1.5f, 1f };
		int leftDaysForDeadline = GameVariables.Instance.GetLeftDaysForDeadline();
		if (leftDaysForDeadline < blink_speeds.Length && !GameVariables.Instance.IsIgnoreDeadline)
		{
			float t = Mathf.Cos(Time.time * Mathf.PI * blink_speeds[leftDaysForDeadline]);
			turnText.color = Color.Lerp(Color.white, Color.red, t);
		}
		else
		{
			turnText.color = Color.white;
		}
	}

	/// <summary>
	/// Each occupied slot produces its own resources. Empty slots return null and are skipped.
	/// </summary>
	private void generateResources()
	{
		for (int i = 0; i < gameField.NumSlotX; i++)
		{
			for (int j = 0; j < gameField.NumSlotY; j++)
			{
				BlockUnitController fieldState = gameField.GetFieldState(i, j);
				if (fieldState != null)
				{
					fieldState.GenerateResource();
				}
			}
		}
	}

	private bool isEnablePuchaseItem()
	{
		for (int i = 0; i < itemButtons.Length; i++)
		{
			if (itemButtons[i].IsPurchasable)
			{
				return true;
			}
		}
		return false;
	}

	[ContextMenu("RequestJudgeFinish")]
	public void RequestJudgeFinish()
	{
		isRequestJudgeFinish = true;
	}

	public void AppearFinishReason()
	{
		finishReasonTextEffect.SetActive(true);
	}

	/// <summary>
	/// The rules are checked in priority order and the first match sets finishReason: goal reached,
	/// then unable to buy, then unable to place anything, then out of turns. The stock must be idle
	/// first, or the answer is false.
	/// </summary>
	private bool isFinished()
	{
		if (!stockField.IsIdle())
		{
			RequestJudgeFinish();
			return false;
		}
		bool result = false;
		if (CityResources.Instance.IsOverGoalPopulation() && !GameVariables.Instance.IsIgnore100000people)
		{
			finishReason = EFinishReason.successed;
			result = true;
		}
		else if ((!stockField.IsPurchasable() && !stockField.IsNextPurchasable()) || (!stockField.IsPurchasable() && !proceedCtrl.IsClickable()))
		{
			stockField.DumpCurrStockBlockArray();
			CityResources.Instance.Dump();
			finishReason = EFinishReason.cantBuy;
			result = true;
		}
		else if (!isDroppable() && !gameField.IsExistMergableBlock() && (!itemButtons[0].IsClickable || !gameField.IsExistPossibilityOfMerging()) && !itemButtons[1].IsPurchasable && !isNextDroppable())
		{
			finishReason = EFinishReason.cantDrop;
			result = true;
		}
		else if (GameVariables.Instance.IsGameOverTurn() && !GameVariables.Instance.IsIgnoreDeadline)
		{
			finishReason = EFinishReason.overTurn;
			result = true;
		}
		// When no rule matches, finishReason keeps its earlier value.
		Debug.Log("Finish Reason : " + finishReason);
		return result;
	}

	/// <summary>
	/// True only if the proceed button is usable, the next stock is affordable and its size fits
	/// the largest droppable space.
	/// </summary>
	private bool isNextDroppable()
	{
		if (!proceedCtrl.IsClickable())
		{
			return false;
		}
		if (!stockField.IsNextPurchasable())
		{
			return false;
		}
		int droppableSize = gameField.GetDroppableSize();
		if (stockField.GetNextSize() <= droppableSize)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True if the smallest block in the current stock fits the droppable space.
	/// </summary>
	private bool isDroppable()
	{
		int droppableSize = gameField.GetDroppableSize();
		if (stockField.GetMinBlockSize() <= droppableSize)
		{
			return true;
		}
		return false;
	}

	public bool IsGameFieldFilled()
	{
		return gameField.IsFilledAll();
	}

	public void CalcPurchasableState()
	{
		stockField.CalcPurchasableState();
	}

	/// <summary>
	/// Called when a block is bought and placed, and from the merge state with no block. Input
	/// stays locked until idle re-enables it. The block is kept so that expense knows a purchase
	/// happened.
	/// </summary>
	public void IncrementTurn(BlockController block = null)
	{
		purchasedBlock = block;
		gameField.SetBlocksRaycasts(blocksRaycasts: false);
		stockField.SetBlocksRaycasts(b: false);
		proceedCtrl.ResetCount();
		GameVariables.Instance.IncrementTurn();
		changeState(EState.expense);
	}

	public void GoToMerge()
	{
		changeState(EState.merge);
	}

	public void GoToUndo()
	{
		ItemSceneManager.Instance.SetUndoMode();
		ItemSceneManager.Instance.EnterScene();
		changeState(EState.undo);
	}

	public void GoToCrane()
	{
		ItemSceneManager.Instance.SetCraneMode();
		ItemSceneManager.Instance.EnterScene();
		changeState(EState.crane);
	}

	public void GoToDozer()
	{
		ItemSceneManager.Instance.SetPickelMode();
		ItemSceneManager.Instance.EnterScene();
		changeState(EState.dozer);
	}

	public void GoToIdle()
	{
		changeState(EState.idle);
	}

	public void GoToIdleFromContinue()
	{
		finishedTextEffect.SetActive(false);
		finishReasonTextEffect.SetActive(false);
		SoundManager.Instance.StopBgm();
		SystemManager.Instance.PlayGameBgm();
		GoToIdle();
	}

	public void GoToFinished()
	{
		ContinueSceneManager.Instance.ExitScene(null);
		changeState(EState.finished);
	}

	/// <summary>
	/// Builds a fresh level-0 board. The game field is created before the stock because
	/// stockField.Create receives it.
	/// </summary>
	public void Create()
	{
		gameField.Create(createSlot: true);
		levelUp(0);
		gameField.SetActiveSlotsByLevel(0);
		stockField.Create(gameField);
		changeState(EState.idle);
	}

	public void AddItemRewards()
	{
	}

	/// <summary>
	/// Resets all session state before a new game or a resume. The enhanced-building flag is reset,
	/// then set again if an enhanced building exists. Both snapshots are dropped, so undo starts
	/// out unavailable.
	/// </summary>
	public void Clear()
	{
		GameVariables.Instance.ResetCityLevel();
		GameVariables.Instance.ResetTurn();
		GameVariables.Instance.ResetMergeCount();
		GameVariables.Instance.ResetIsUseEnhancedBuilding();
		if (GameVariables.Instance.IsExistEnhancedBuilding())
		{
			GameVariables.Instance.SetIsUseEnhancedBuilding(is_use: true);
		}
		CityResources.Instance.InitializeCityResources();
		turnText.text = TranslateManager.Instance.GetText("3000");
		LevelUpPromotionSceneManager.Instance.ExitImmediately();
		prevGameStateData = null;
		currGameStateData = null;
		gameField.Clear();
		stockField.Clear();
		for (int i = 0; i < itemButtons.Length; i++)
		{
			itemButtons[i].Clear();
		}
		undoCtrl.Clear();
		proceedCtrl.ResetCount();
		DisableIgnoreDeadline();
		GameVariables.Instance.IsIgnore100000people = false;
		PlayRecordManager.Instance.ClearRecord();
	}

	public void EnableIgnoreDeadline()
	{
		GameVariables.Instance.IsIgnoreDeadline = true;
		deadlineText.gameObject.SetActive(value: false);
	}

	public void DisableIgnoreDeadline()
	{
		GameVariables.Instance.IsIgnoreDeadline = false;
		deadlineText.gameObject.SetActive(value: true);
	}

	public void InvalidateBuildings()
	{
		gameField.InvalidateBuildings();
	}

	/// <summary>
	/// Captures everything needed to rebuild the session. Stock units are stored flat: stock 0's
	/// units first, then stock 1's, and so on. Empty slots are stored as plyUpResMix with level and
	/// experience 0, which readGameState treats as "no block".
	/// </summary>
	private GameStateData calcCurrGameStateData()
	{
		GameStateData data = new GameStateData
		{
			Turn = GameVariables.Instance.Turn,
			IsIgnoreDeadline = GameVariables.Instance.IsIgnoreDeadline,
			IsIgnore100000people = GameVariables.Instance.IsIgnore100000people,
			IsUseEnhancedBuilding = GameVariables.Instance.IsUseEnhancedBuilding(),
			Population = CityResources.Instance.Population
		};
		for (int i = 0; i < (int)ECityRes.num; i++)
		{
			data.Resources[i] = CityResources.Instance.GetResAmount((ECityRes)i);
		}
		for (int j = 0; j < 2; j++)
		{
			data.ItemCount[j] = itemButtons[j].UseCount;
		}
		// 0 means the proceed button is still usable this turn, and 1 means it has been used.
		data.ProceedUsed = (proceedCtrl.IsClickable() ? 0 : 1);
		data.UndoCount = undoCtrl.UseCount;
		int stock_block_index = 0;
		for (int k = 0; k < StockFieldController.cNumStock; k++)
		{
			BlockController blockController = stockField.CurrStockArray[k];
			Debug.Assert(blockController != null);
			data.StockStructureTypes[k] = blockController.TypeIndex;
			foreach (BlockUnitController unit in blockController.Units)
			{
				data.StockBlocks[stock_block_index++] = new ELDETEC.Tuple<int, int>((int)unit.BlockType, unit.Level);
			}
		}
		data.StockRandomTypeWorkIndex = stockField.RandomTypeWorkIndex;
		stockField.RandomTypeWorkArray.CopyTo(data.StockRandomTypeWorkArray, 0);
		for (int l = 0; l < gameField.NumSlotX; l++)
		{
			for (int m = 0; m < gameField.NumSlotY; m++)
			{
				SlotController slotController = gameField.Slots[l, m];
				BlockUnitController fieldState = gameField.GetFieldState(l, m);
				data.Slots[l, m] = (slotController.gameObject.activeSelf ? 1 : 0);
				if (fieldState == null)
				{
					data.GameFieldBlocks[l, m] = new ELDETEC.Tuple<int, int, int>((int)EBlockType.plyUpResMix, 0, 0);
				}
				else
				{
					data.GameFieldBlocks[l, m] = new ELDETEC.Tuple<int, int, int>((int)fieldState.BlockType, fieldState.Level, fieldState.Experience);
				}
			}
		}
		data.BlockRandomRateIndex = BlockRandomRate.RandomTypeWorkIndex;
		// Only the entries that exist in the current work array are copied. Later positions in the
		// snapshot keep their default values.
		for (int n = 0; n < BlockRandomRate.cMaxRandomTypeWorkArraySize; n++)
		{
			if (n < BlockRandomRate.RandomTypeWorkArray.Length)
			{
				ELDETEC.Tuple<EBlockType, int> tuple = BlockRandomRate.RandomTypeWorkArray[n];
				data.BlockRandomRateWorkArray[n] = new ELDETEC.Tuple<int, int>((int)tuple.Item1, tuple.Item2);
			}
		}
		return data;
	}

	public bool IsExistPrevGameStateData()
	{
		return prevGameStateData != null;
	}

	[ContextMenu("WriteCurrentState")]
	public void SaveCurrentState()
	{
		prevGameStateData = currGameStateData;
		currGameStateData = calcCurrGameStateData();
		PlayerPrefs.SetString(PrefKeys.gameStateData, currGameStateData.ConvertToString());
	}

	/// <summary>
	/// readGameState clears both snapshot fields, so the previous snapshot is held in a local and
	/// then reinstated as current. Clearing previous makes undo a single step. The backToPrev state
	/// then saves and persists the restored state.
	/// </summary>
	public void ReadPrevGameState()
	{
		if (prevGameStateData != null)
		{
			GameStateData gameStateData = prevGameStateData;
			readGameState(prevGameStateData, is_block_appear_effect: false);
			currGameStateData = gameStateData;
			prevGameStateData = null;
			changeState(EState.backToPrev);
		}
	}

	private void readGameState(string str, bool is_block_appear_effect)
	{
		GameStateData gameStateData = new GameStateData();
		gameStateData.ReadFromString(str);
		readGameState(gameStateData, is_block_appear_effect);
	}

	/// <summary>
	/// Restores a snapshot in dependency order. Flags and the deadline UI come first. Population
	/// comes next, because the level is recomputed from it and applied through levelUp. Then
	/// resources, items, the stock, the field and finally the random-draw state. The block draw
	/// work array is restored last, after levelUp's ChangeLevel call.
	/// </summary>
	private void readGameState(GameStateData gameStateData, bool is_block_appear_effect)
	{
		prevGameStateData = null;
		currGameStateData = null;
		GameVariables.Instance.SetTurn(gameStateData.Turn);
		GameVariables.Instance.IsIgnoreDeadline = gameStateData.IsIgnoreDeadline;
		GameVariables.Instance.IsIgnore100000people = gameStateData.IsIgnore100000people;
		GameVariables.Instance.SetIsUseEnhancedBuilding(gameStateData.IsUseEnhancedBuilding);
		if (GameVariables.Instance.IsIgnoreDeadline)
		{
			EnableIgnoreDeadline();
		}
		else
		{
			DisableIgnoreDeadline();
		}
		CityResources.Instance.Population = gameStateData.Population;
		int level = GameVariables.Instance.CalcLevel(gameStateData.Population);
		levelUp(level);
		for (int i = 0; i < (int)ECityRes.num; i++)
		{
			CityResources.Instance.SetResAmount((ECityRes)i, gameStateData.Resources[i]);
		}
		CityResources.Instance.UpdateNumberTexts();
		CityResources.Instance.Invalidate();
		for (int j = 0; j < 2; j++)
		{
			itemButtons[j].UseCount = gameStateData.ItemCount[j];
			itemButtons[j].UpdatePrice();
		}
		if (gameStateData.ProceedUsed == 1)
		{
			proceedCtrl.MakeHaveUsed();
		}
		else
		{
			proceedCtrl.ResetCount();
		}
		undoCtrl.UseCount = gameStateData.UndoCount;
		undoCtrl.UpdatePrice();
		// The flat StockBlocks list is read with a running index in the same order it was written.
		// This depends on the stocks rebuilt from StockStructureTypes having the same unit counts
		// as when they were saved.
		int stock_block_index = 0;
		stockField.Clear();
		// Resume builds the stock with its normal appearance. Undo uses CreateForBack and passes
		// is_block_appear_effect false.
		if (is_block_appear_effect)
		{
			stockField.Create(gameField, gameStateData.StockStructureTypes);
		}
		else
		{
			stockField.CreateForBack(gameField, gameStateData.StockStructureTypes);
		}
		for (int k = 0; k < StockFieldController.cNumStock; k++)
		{
			BlockController blockController = stockField.CurrStockArray[k];
			for (int l = 0; l < blockController.Units.Count; l++)
			{
				blockController.Units[l].Set((EBlockType)gameStateData.StockBlocks[stock_block_index].Item1, gameStateData.StockBlocks[stock_block_index].Item2);
				stock_block_index++;
			}
			blockController.CalcCost();
			blockController.ApplyUnitSprite();
		}
		stockField.RandomTypeWorkIndex = gameStateData.StockRandomTypeWorkIndex;
		for (int m = 0; m < StockFieldController.cRandomTypeWorkArraySize; m++)
		{
			stockField.SetRandomTypeWorkArray(gameStateData.StockRandomTypeWorkArray);
		}
		gameField.Clear();
		gameField.Create();
		for (int x = 0; x < gameField.NumSlotX; x++)
		{
			for (int y = 0; y < gameField.NumSlotY; y++)
			{
				gameField.SetSlotActive(x, y, gameStateData.Slots[x, y] == 1);
				ELDETEC.Tuple<int, int, int> tuple = gameStateData.GameFieldBlocks[x, y];
				// The plyUpResMix marker means the slot was empty, so no block is placed.
				if (tuple.Item1 != (int)EBlockType.plyUpResMix)
				{
					gameField.PutBlockOn(x, y, (EBlockType)tuple.Item1, tuple.Item2, tuple.Item3);
				}
			}
		}
		gameField.UpdateSlotState();
		BlockRandomRate.RandomTypeWorkIndex = gameStateData.BlockRandomRateIndex;
		BlockRandomRate.SetWorkArray(level, gameStateData.BlockRandomRateWorkArray);
		RequestJudgeFinish();
	}

	/// <summary>
	/// An empty or missing PlayerPrefs entry means there is nothing to resume, and the caller
	/// creates a new game instead.
	/// </summary>
	private bool readResumedData()
	{
		string saved_state = PlayerPrefs.GetString(PrefKeys.gameStateData, "");
		if (saved_state != "")
		{
			readGameState(saved_state, is_block_appear_effect: true);
			changeState(EState.idle);
			return true;
		}
		return false;
	}
}
