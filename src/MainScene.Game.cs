/*
 * The game screen of the main scene and the objects every screen relies on. First the system
 * objects (event system, tweens, sound, debug console, ads, play records, the game's values and
 * confetti), then the game screen from back to front: clouds, the resources bar, the board with
 * its slot, block and block-unit prefabs, the stock row, the buttons, the drag root, crane and
 * pickel, the finish texts, the flying resource icons and the GameSceneManager; last the fader over
 * everything and the SystemManager, whose Start begins the game. The board is 6 x 6 cells of
 * BlockController.cSize, scaled to fit the screen's width.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ELDETEC;

public static partial class MainScene
{
	private const float cFieldScale = 0.69f;	//!< 1500px の盤を画面幅に収める
	/// <summary>
	/// Shared with BlockDragRoot below, so a dragged block sits on the same centre line as the
	/// board.
	/// </summary>
	private const float cFieldY = 120f;
	private const float cStockY = -590f;
	private const float cStockContentWidth = 1000f;	//!< ストック1枠 250px
	private const float cButtonsY = -870f;

	/// <summary>
	/// Order is people, coin, wood, screw: index 0 names the population column and 1 to 3 the three
	/// resources, which is why the cost row of the block prefab uses i + 1.
	/// </summary>
	private static readonly string[] resNames = { "people", "coin", "wood", "screw" };

	//------------------------------------------------------------
	//! どの画面からも使うシステムのオブジェクト
	//------------------------------------------------------------
	private static void buildSystemObjects()
	{
		// Unity UI needs an EventSystem in the scene for buttons and drags to receive input.
		var event_system = node("EventSystem", canvas, 0f, 0f, 0f, 0f);
		event_system.AddComponent<EventSystem>();
		event_system.AddComponent<DragCorrector>();

		node("TweenManager", canvas, 0f, 0f, 0f, 0f).AddComponent<TweenManager>();

		// 1つ目が BGM、2つ目が効果音
		var sound = node("SoundManager", canvas, 0f, 0f, 0f, 0f);
		sound.AddComponent<AudioSource>();
		sound.AddComponent<AudioSource>();
		sound.AddComponent<SoundManager>();

		node("DebugConsole", canvas, 0f, 0f, 0f, 0f).AddComponent<DebugConsole>();
		node("AdListener", canvas, 0f, 0f, 0f, 0f).AddComponent<AdListener>();
		node("PlayRecordManager", canvas, 0f, 0f, 0f, 0f).AddComponent<PlayRecordManager>();

		// The names given to set below match the serialized fields of GameVariables, and the
		// arrays follow the orders noted there: resIcons in resNames order, bags none to large,
		// eight block bases 0-7, ten level sprites and secretary0 to secretary3.
		var variables = node("GameVariables", canvas, 0f, 0f, 0f, 0f).AddComponent<GameVariables>();
		set(variables, "resIcons", sprites("icon_", resNames));
		set(variables, "bagSprites", sprites("bag_", "none", "small", "medium", "large"));
		set(variables, "blockBases", sprites("block_base", 8));
		set(variables, "buildingLevelSprites", sprites("building_level", 10));
		set(variables, "itemIcons", sprites("icon_", "crane", "dozer"));
		set(variables, "secretarySprites", sprites("secretary", 4));
		set(variables, "peopleSprites", sprites("people", 4));
		set(variables, "peopleKonomiSprite", sprite("people_konomi"));

		// The confetti prefab carries a ParticleSystem and goes to ConfettiManager as its
		// confettiPrefab.
		var confetti = prefab("Confetti", 100f, 100f);
		confetti.AddComponent<ParticleSystem>();
		set(node("ConfettiManager", canvas, 0f, 0f, 0f, 0f).AddComponent<ConfettiManager>(), "confettiPrefab", confetti);
	}

	//------------------------------------------------------------
	//! ゲーム画面
	//------------------------------------------------------------
	private static void buildGame()
	{
		// With raycastTarget off the background catches no touches, so input reaches what lies in
		// front of it.
		image("GameBackground", canvas, 0f, 0f, cWidth, cHeight, "game_bg").raycastTarget = false;
		for (int i = 0; i < 2; ++i)
		{
			// Cloud 0 starts at (300, 560) moving at -30, cloud 1 at (-400, 640) moving at -50.
			var cloud = image("Cloud" + i, canvas, 300f - 700f * i, 560f + 80f * i, 320f, 140f, "cloud");
			cloud.raycastTarget = false;
			set(cloud.gameObject.AddComponent<CloundController>(), "speed", -30f - 20f * i);
		}

		var hud = node("Hud", canvas, 0f, 0f, cWidth, cHeight).transform;
		// The four top labels share y 905 at x -405, -135, 135 and 345, with the menu button
		// further right at 480.
		var level_text = label("LevelText", hud, -405f, 905f, 250f, 90f, "Lv. 1");
		var turn_text = label("TurnText", hud, -135f, 905f, 270f, 90f);
		var deadline_text = label("DeadlineText", hud, 135f, 905f, 320f, 90f);
		var time_text = label("TimeText", hud, 345f, 905f, 150f, 90f);
		// The four icon transforms come back so the resource effects can fly to them later.
		var res_icons = buildCityResources(hud);

		// The unit prefab is made empty first because the block prefab needs it, and only then
		// filled in with a reference back to the block prefab; the two prefabs point at each
		// other, so this order cannot be swapped.
		var unit_prefab = prefab("BlockUnit", BlockController.cSize, BlockController.cSize);
		var block_prefab = buildBlockPrefab(unit_prefab);
		buildBlockUnitPrefab(unit_prefab, block_prefab);

		// The board is cNumSlotX by cNumSlotY cells of BlockController.cSize, then scaled down by
		// cFieldScale.
		var field_image = image("GameField", canvas, 0f, cFieldY, GameFieldController.cNumSlotX * BlockController.cSize, GameFieldController.cNumSlotY * BlockController.cSize, "field");
		field_image.transform.localScale = cFieldScale * Vector3.one;
		field_image.tag = Tags.gameField;
		var field = field_image.gameObject.AddComponent<GameFieldController>();
		set(field, "slotPrehab", buildSlotPrefab());
		set(field, "blockUnitPrehab", unit_prefab);
		// Runs after the field exists because CityIncome is given it.
		buildCityIncome(hud, field);

		var stock = buildStockField(block_prefab);

		// The bottom row holds four buttons 270 apart at x -405, -135, 135 and 405: crane, dozer,
		// undo and proceed.
		var buttons = node("GameButtons", canvas, 0f, cButtonsY, cWidth, 160f);
		var crane_button = buildItemButton(buttons.transform, "CraneButton", -405f, EItemType.crane, "7010");
		var dozer_button = buildItemButton(buttons.transform, "DozerButton", -135f, EItemType.dozer, "7011");
		Transform diamond_icon;
		var undo = buildUndoButton(buttons.transform, out diamond_icon);
		var proceed = buildProceedButton(buttons.transform, stock);
		button("MenuButton", hud, 480f, 905f, 110f, 90f, () => SystemManager.Instance.GoToMenu());

		// ドラッグ中のブロックは盤と同じ縮尺で、盤とストックの手前に出る
		var drag_root = node("BlockDragRoot", canvas, 0f, cFieldY, 0f, 0f);
		drag_root.transform.localScale = cFieldScale * Vector3.one;
		drag_root.tag = Tags.blockDragRoot;

		var crane_image = image("Crane", canvas, 360f, 560f, 200f, 300f, "crane");
		crane_image.raycastTarget = false;
		var crane = crane_image.gameObject.AddComponent<CraneController>();
		set(crane, "animator", crane.gameObject.AddComponent<Animator>());
		// Crane and pickel start at the same spot and inactive, each with its own Animator handed
		// to its controller.
		crane.gameObject.SetActive(false);
		var pickel_image = image("Pickel", canvas, 360f, 560f, 200f, 200f, "pickel");
		pickel_image.raycastTarget = false;
		var pickel = pickel_image.gameObject.AddComponent<PickelController>();
		set(pickel, "animator", pickel.gameObject.AddComponent<Animator>());
		pickel.gameObject.SetActive(false);

		// 終了: 「終了」が降りてきて、止まったら理由を出す
		var finished = image("FinishedTextEffect", canvas, 0f, 250f, 700f, 220f, "finished");
		finished.raycastTarget = false;
		// Plays on enable, so activating the image drops it from y 700 to 250 over 0.5 s; its end
		// is hooked to the reason text once GameSceneManager exists.
		var finished_anim = curveAnimator(finished.gameObject, new Vector3(0f, 700f, 0f), new Vector3(0f, 250f, 0f), 0.5f, true);
		finished.gameObject.SetActive(false);
		var reason = label("FinishReasonTextEffect", canvas, 0f, 60f, 1000f, 140f);
		reason.gameObject.SetActive(false);

		// Called only after the resource icons and the diamond icon exist, since both become
		// flight targets.
		buildCityResGenEffectManager(res_icons, diamond_icon);

		// GameSceneManager receives the parts built above, so it is created near the end.
		var game = node("GameSceneManager", canvas, 0f, 0f, 0f, 0f).AddComponent<GameSceneManager>();
		set(game, "gameField", field);
		set(game, "stockField", stock);
		set(game, "levelText", level_text);
		set(game, "turnText", turn_text);
		set(game, "deadlineText", deadline_text);
		set(game, "timeText", time_text);
		set(game, "finishedTextEffect", finished.gameObject);
		set(game, "finishReasonTextEffect", reason.gameObject);
		set(game, "itemButtons", new ItemButtonController[] { crane_button, dozer_button });
		set(game, "proceedCtrl", proceed);
		set(game, "undoCtrl", undo);
		set(game, "craneCtrl", crane);
		set(game, "pickelCtrl", pickel);
		// Hooked here rather than when the animator was made, because GameSceneManager did not
		// exist yet.
		finished_anim.OnComplete.AddListener(game.AppearFinishReason);
	}

	// 人口と資源 (アイコン・数・見込み) を四列に並べ、その上に人口バーと次の目標
	private static Transform[] buildCityResources(Transform hud)
	{
		var res = node("CityResources", hud, 0f, 0f, 0f, 0f).AddComponent<CityResources>();
		var icons = new Image[4];
		var amounts = new SlideNumberEffectController[4];
		var nexts = new Text[4];
		for (int i = 0; i < 4; ++i)
		{
			// Column centres are -405, -135, 135 and 405; within each, the icon sits 90 left, the
			// amount 30 right and the next-value label 40 right.
			float x = -405f + 270f * i;
			icons[i] = image("Icon_" + resNames[i], hud, x - 90f, 760f, 70f, 70f, "icon_" + resNames[i]);
			icons[i].raycastTarget = false;
			amounts[i] = label("Amount_" + resNames[i], hud, x + 30f, 760f, 160f, 70f).gameObject.AddComponent<SlideNumberEffectController>();
			nexts[i] = label("Next_" + resNames[i], hud, x + 40f, 690f, 150f, 80f);
			// The next-value labels start hidden; after the loop, column 0 feeds the population
			// fields and columns 1 to 3 the resource arrays.
			nexts[i].gameObject.SetActive(false);
		}
		set(res, "populationTextEffect", amounts[0]);
		set(res, "amountTexts", new SlideNumberEffectController[] { amounts[1], amounts[2], amounts[3] });
		set(res, "icons", new Image[] { icons[1], icons[2], icons[3] });
		set(res, "nextPopulationText", nexts[0]);
		set(res, "nextTexts", new Text[] { nexts[1], nexts[2], nexts[3] });

		// バーは左端から伸びる
		image("PopulationBarBase", hud, -100f, 830f, 800f, 30f, "bar_base").raycastTarget = false;
		var bar = image("PopulationBar", hud, -500f, 830f, 800f, 30f, "bar");
		bar.raycastTarget = false;
		// The base is 800 wide centred at -100, spanning -500 to 300; the left pivot at -500 pins
		// the bar's left end there, so it grows rightward as it widens.
		bar.rectTransform.pivot = new Vector2(0f, 0.5f);
		set(res, "populationBar", bar.rectTransform);
		label("NextTargetLabel", hud, 420f, 850f, 200f, 40f, "7018");
		set(res, "nextLevelPopulationText", label("NextLevelPopulationText", hud, 420f, 810f, 200f, 40f));
		// Returned in resNames order, people first.
		return new Transform[] { icons[0].transform, icons[1].transform, icons[2].transform, icons[3].transform };
	}

	// 種類ごとの一日の収入 (資源のアイコンの下)
	private static void buildCityIncome(Transform hud, GameFieldController field)
	{
		var incomes = new Text[4];
		for (int i = 0; i < 4; ++i)
		{
			// x -495 + 270i is each column's centre minus 90, putting the income right under that
			// column's icon.
			incomes[i] = label("Income_" + resNames[i], hud, -495f + 270f * i, 690f, 90f, 60f);
		}
		var income = node("CityIncome", hud, 0f, 0f, 0f, 0f).AddComponent<CityIncome>();
		set(income, "incomeTexts", incomes);
		set(income, "gameField", field);
	}

	//------------------------------------------------------------
	//! 盤のスロット、ブロック、建物のプレハブ
	//------------------------------------------------------------
	private static GameObject buildSlotPrefab()
	{
		var slot = prefab("Slot", BlockController.cSize, BlockController.cSize);
		var ctrl = slot.AddComponent<SlotController>();
		// The image's animator moves it from 40 below into place over 0.3 s and waits to be
		// started instead of playing on enable.
		var img = image("Image", slot.transform, 0f, 0f, 240f, 240f, "slot");
		set(ctrl, "image", img);
		set(ctrl, "animator", curveAnimator(img.gameObject, new Vector3(0f, -40f, 0f), Vector3.zero, 0.3f, false));
		var head = image("Head", slot.transform, 0f, 0f, 80f, 80f, "slot_head");
		head.raycastTarget = false;
		head.gameObject.SetActive(false);
		set(ctrl, "headImage", head);
		return slot;
	}

	// ストックのブロック: ユニットは Create で作られる。縮めたときはレイキャスト延長で掴む
	private static GameObject buildBlockPrefab(GameObject unit_prefab)
	{
		var block = prefab("Block", BlockController.cSize, BlockController.cSize);
		// Expansion takes 0.15 s along a linear curve from (0, 0) to (1, 1).
		var ctrl = block.AddComponent<BlockController>();
		set(ctrl, "expandDuration", 0.15f);
		set(ctrl, "blockUnitPrehab", unit_prefab);
		set(ctrl, "animationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
		set(ctrl, "raycastExtender", node("RaycastExtender", block.transform, 0f, 0f, 220f, 260f).AddComponent<RaycastExtender>().gameObject);
		var rotate = image("RotateObj", block.transform, 200f, 250f, 120f, 120f, "rotate");
		rotate.raycastTarget = false;
		set(ctrl, "rotateObj", rotate.gameObject);

		// 値段はブロックの下に三つ並べる
		var costs = node("Costs", block.transform, 0f, -340f, 630f, 120f);
		set(ctrl, "costsCanvasGroup", costs.AddComponent<CanvasGroup>());
		var texts = new Text[3];
		var icons = new Image[3];
		for (int i = 0; i < 3; ++i)
		{
			// One icon and text per paid resource, coin, wood and screw, in the column order of
			// basePurchaseCost; icons sit at -250, -40 and 170, each text 100 to the right of its
			// icon.
			icons[i] = image("CostIcon" + i, costs.transform, -250f + 210f * i, 0f, 90f, 90f, "icon_" + resNames[i + 1]);
			icons[i].raycastTarget = false;
			texts[i] = label("CostText" + i, costs.transform, -150f + 210f * i, 0f, 110f, 110f);
		}
		set(ctrl, "costTexts", texts);
		set(ctrl, "costIcons", icons);
		return block;
	}

	private static void buildBlockUnitPrefab(GameObject unit, GameObject block_prefab)
	{
		unit.AddComponent<CanvasGroup>();
		var ctrl = unit.AddComponent<BlockUnitController>();
		set(ctrl, "blockPrehab", block_prefab);
		set(ctrl, "image", image("Image", unit.transform, 0f, 0f, 250f, 250f, "block_base0"));

		// The type icon drops from y 70 to 10 over 0.3 s when started.
		var icon = image("TypeIcon", unit.transform, 0f, 10f, 190f, 190f, "building");
		icon.raycastTarget = false;
		set(ctrl, "typeIconImage", icon);
		set(ctrl, "typeIconAnimator", curveAnimator(icon.gameObject, new Vector3(0f, 70f, 0f), new Vector3(0f, 10f, 0f), 0.3f, false));
		// Starts on building_level0; its material comes from Resources at Materials/level_image.
		var level_image = image("LevelImage", unit.transform, 0f, -100f, 200f, 40f, "building_level0");
		level_image.raycastTarget = false;
		set(ctrl, "levelImage", level_image);
		set(ctrl, "levelImageMaterialPrehab", Resources.Load<Material>("Materials/level_image"));

		var bar = node("ExperienceBar", unit.transform, 0f, -70f, 200f, 20f);
		var fill = image("Fill", bar.transform, -100f, 0f, 200f, 20f, "exp_bar");
		fill.raycastTarget = false;
		// The fill's left pivot at -100, the left edge of the 200-wide bar, lets it grow
		// rightward; the whole bar starts hidden.
		fill.rectTransform.pivot = new Vector2(0f, 0.5f);
		var exp_bar = bar.AddComponent<ExperienceBar>();
		set(exp_bar, "fill", fill.rectTransform);
		set(ctrl, "bar", exp_bar);
		bar.SetActive(false);

		// 境界線の位置と長さは ApplyBoarder が決める
		var top = image("TopBoarder", unit.transform, 0f, 125f, 192f, 10f, "boarder");
		top.raycastTarget = false;
		top.gameObject.SetActive(false);
		set(ctrl, "topBoarder", top);
		var left = image("LeftBoarder", unit.transform, -125f, 28f, 10f, 192f, "boarder");
		left.raycastTarget = false;
		left.gameObject.SetActive(false);
		set(ctrl, "leftBoarder", left);

		// レベルアップの文字は浮き上がって消える
		var level_up = label("LevelUpText", unit.transform, 0f, 60f, 250f, 120f);
		// The text rises from y 30 to 110 over 0.8 s each time it is enabled, then calls
		// OnCompleteLevelUpTextEffect on the unit's controller.
		curveAnimator(level_up.gameObject, new Vector3(0f, 30f, 0f), new Vector3(0f, 110f, 0f), 0.8f, true).OnComplete.AddListener(ctrl.OnCompleteLevelUpTextEffect);
		level_up.gameObject.SetActive(false);
		set(ctrl, "levelUpText", level_up);
	}

	//------------------------------------------------------------
	//! ストック: 四枠の中心に StockSlot0-3 の目印
	//------------------------------------------------------------
	private static StockFieldController buildStockField(GameObject block_prefab)
	{
		var stock_image = image("StockField", canvas, 0f, cStockY, cWidth, 360f, "stock_bg");
		stock_image.gameObject.AddComponent<CanvasGroup>();
		var stock = stock_image.gameObject.AddComponent<StockFieldController>();
		float unit_size = cStockContentWidth / StockFieldController.cNumStock;
		for (int i = 0; i < StockFieldController.cNumStock; ++i)
		{
			// Frame i is centred at unit_size x (i - 1.5); with four frames of 250 that is -375,
			// -125, 125 and 375, each marker 20 narrower than its frame.
			node("StockSlot" + i, stock.transform, unit_size * (i - 1.5f), 0f, unit_size - 20f, 260f);
		}

		// ブロックはストック枠の中心 (内容の y -80) に並ぶ
		var content = node("StockContent", stock.transform, 0f, 80f, cStockContentWidth, 200f);
		content.tag = Tags.stockSlot;
		// unit_size x 1.5 is the last frame's centre, and y -80 inside content raised by 80 is the
		// frames' centre line, so the cover lies over the last slot.
		var cover = image("NextCover", content.transform, unit_size * 1.5f, -80f, unit_size - 70f, 360f, "next_cover");
		var blocker = image("StockTouchBlocker", stock.transform, 0f, 0f, cWidth, 360f);
		// Alpha 0 keeps the blocker invisible; it also starts inactive.
		blocker.color = new Color(1f, 1f, 1f, 0f);
		blocker.gameObject.SetActive(false);

		set(stock, "blockPrehab", block_prefab);
		set(stock, "contentTransform", content.transform);
		set(stock, "nextCoverTransform", cover.rectTransform);
		set(stock, "touchBlocker", blocker.gameObject);
		return stock;
	}

	//------------------------------------------------------------
	//! ボタン
	//------------------------------------------------------------
	private static ItemButtonController buildItemButton(Transform parent, string name, float x, EItemType type, string label_key)
	{
		// The click action is attached below through the controller's OnClick rather than passed
		// here.
		var btn = button(name, parent, x, 0f, 250f, 150f, null, label_key);
		var ctrl = btn.gameObject.AddComponent<ItemButtonController>();
		set(ctrl, "itemType", type);
		set(ctrl, "priceText", label("Price", btn.transform, 0f, -50f, 200f, 50f));
		set(ctrl, "blinkObj", blink(btn.transform, 250f, 150f));
		btn.onClick.AddListener(ctrl.OnClick);
		return ctrl;
	}

	private static UndoButtonController buildUndoButton(Transform parent, out Transform diamond_icon)
	{
		var btn = button("UndoButton", parent, 135f, 0f, 250f, 150f, null, "7009");
		btn.gameObject.AddComponent<CanvasGroup>();
		var ctrl = btn.gameObject.AddComponent<UndoButtonController>();
		var diamond = image("DiamondIcon", btn.transform, -60f, -50f, 50f, 50f, "diamond");
		diamond.raycastTarget = false;
		// Handed out so the diamond effect can fly to this icon.
		diamond_icon = diamond.transform;
		set(ctrl, "priceText", label("Price", btn.transform, 30f, -50f, 140f, 50f));
		btn.onClick.AddListener(ctrl.OnClick);
		return ctrl;
	}

	private static ProceedStockButtonController buildProceedButton(Transform parent, StockFieldController stock)
	{
		var btn = button("ProceedButton", parent, 405f, 0f, 250f, 150f, null, "7012");
		btn.gameObject.AddComponent<CanvasGroup>();
		var ctrl = btn.gameObject.AddComponent<ProceedStockButtonController>();
		set(ctrl, "blinkObj", blink(btn.transform, 250f, 150f));
		set(ctrl, "stockField", stock);
		btn.onClick.AddListener(ctrl.OnClick);
		return ctrl;
	}

	// ボタンに重ねて点滅させる枠 (初めは消えている)
	private static GameObject blink(Transform parent, float w, float h)
	{
		// The frame matches the button's size, ignores touches and starts hidden.
		var img = image("Blink", parent, 0f, 0f, w, h, "blink");
		img.raycastTarget = false;
		set(img.gameObject.AddComponent<ItemBlinkController>(), "image", img);
		img.gameObject.SetActive(false);
		return img.gameObject;
	}

	//------------------------------------------------------------
	//! 生産の演出: 建物から資源の表示へ飛ぶアイコンと文字
	//------------------------------------------------------------
	private static void buildCityResGenEffectManager(Transform[] res_icons, Transform diamond_icon)
	{
		var text_effect = prefab("ResTextEffect", 300f, 80f);
		text_effect.AddComponent<Text>().raycastTarget = false;
		// The text effect prefab is only a Text with its CityResGenEffect; the icon prefab carries
		// a bag, an icon, a caption and its own CurveAnimator.
		text_effect.AddComponent<CityResGenEffect>();

		var icon_effect = prefab("ResIconEffect", 80f, 80f);
		var icon = icon_effect.AddComponent<CityResGenIconEffect>();
		set(icon, "rect", (RectTransform)icon_effect.transform);
		set(icon, "animator", icon_effect.AddComponent<CurveAnimator>());
		var bag = image("Bag", icon_effect.transform, 0f, 0f, 100f, 100f, "bag_small");
		bag.raycastTarget = false;
		set(icon, "bag", bag);
		var icon_image = image("Icon", icon_effect.transform, 0f, 0f, 80f, 80f, "icon_coin");
		icon_image.raycastTarget = false;
		set(icon, "image", icon_image);
		set(icon, "text", label("Text", icon_effect.transform, 0f, -70f, 200f, 60f));
		set(icon, "floatingRange", 10f);
		set(icon, "floatingSpeed", 6f);

		// The manager gets both prefabs and its targets: the four resource icons and the undo
		// button's diamond icon.
		var mgr = node("CityResGenEffectManager", canvas, 0f, 0f, 0f, 0f).AddComponent<CityResGenEffectManager>();
		set(mgr, "textEffectPrehab", text_effect);
		set(mgr, "iconEffectPrehab", icon_effect);
		set(mgr, "iconTargets", res_icons);
		set(mgr, "diamondTarget", diamond_icon);
		set(mgr, "diamondIconSprite", sprite("diamond"));
	}

	//------------------------------------------------------------
	//! 最後に SystemManager: その Start がゲームを始める
	//------------------------------------------------------------
	private static void buildSystemManager()
	{
		// フェードは画面の何よりも手前 (タッチブロッカーは透明)
		var fader = image("Fader", canvas, 0f, 0f, cWidth, cHeight);
		// Opaque black at start, so the screen begins fully covered.
		fader.color = new Color(0f, 0f, 0f, 1f);
		fader.gameObject.AddComponent<Fader>();

		var obj = node("SystemManager", canvas, 0f, 0f, cWidth, cHeight);
		var purchaser = obj.AddComponent<Purchaser>();
		// Transparent and inactive, like the stock's blocker.
		var blocker = image("TouchBlocker", obj.transform, 0f, 0f, cWidth, cHeight);
		blocker.color = new Color(1f, 1f, 1f, 0f);
		blocker.gameObject.SetActive(false);
		// SystemManager is added after Purchaser and the blocker exist so both can be handed to
		// it; each BGM slot gets its own IntroloopAudio.
		var system = obj.AddComponent<SystemManager>();
		set(system, "purchaser", purchaser);
		set(system, "touchBlocker", blocker.gameObject);
		set(system, "gameBgm", new IntroloopAudio());
		set(system, "resultBgm", new IntroloopAudio());
	}

	//------------------------------------------------------------
	//! 小さな共通処理
	//------------------------------------------------------------
	private static CurveAnimator curveAnimator(GameObject obj, Vector3 from, Vector3 to, float duration, bool play_on_enable)
	{
		var anim = obj.AddComponent<CurveAnimator>();
		// positionFrom and positionTo are set directly, while duration and isPlayOnEnable go
		// through set.
		anim.positionFrom = from;
		anim.positionTo = to;
		set(anim, "duration", duration);
		set(anim, "isPlayOnEnable", play_on_enable);
		return anim;
	}

	private static Sprite[] sprites(string prefix, int count)
	{
		var result = new Sprite[count];
		for (int i = 0; i < count; ++i)
		{
			// Names run prefix0 to prefix(count - 1): "secretary" with 4 loads secretary0 to
			// secretary3.
			result[i] = sprite(prefix + i);
		}
		return result;
	}

	private static Sprite[] sprites(string prefix, params string[] names)
	{
		var result = new Sprite[names.Length];
		for (int i = 0; i < names.Length; ++i)
		{
			// Each name is appended to the prefix: "icon_" with crane and dozer loads icon_crane
			// and icon_dozer.
			result[i] = sprite(prefix + names[i]);
		}
		return result;
	}
}
