/*
 * The screens of the main scene, above the game board in draw order: the ad ship and exhibition
 * area, the item explanation, city level-up promotion and reward, continue, result with its tips,
 * menu, store, dictionary, tutorial, licence, history, introduction and, topmost, the common
 * dialog. Each manager sits on its own object and holds its panel; its Start hides the panel (or,
 * for the tutorial, tips and item panels, slides it off the screen) and its EnterScene shows it.
 * Labels hold text keys, applied at start.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ELDETEC;

public static partial class MainScene
{
	/// <summary>
	/// One tutorial page is built per key, in this array's order, so its length sets the page count
	/// in buildTutorial and index i of the manager's "tutorials" array shows the text of the i-th
	/// key here, not the numerically i-th key.
	/// </summary>
	private static readonly string[] tutorialContentKeys = { "1560", "1561", "1562", "1563", "1567", "1564", "1565", "1566" };

	/// <summary>
	/// Handed to the ad ship as its "duration" field when it is built.
	/// </summary>
	private const float cAdShipWait = 30f;
	/// <summary>
	/// Handed to the ad ship as its "speed" field.
	/// </summary>
	private const float cAdShipSpeed = 300f;

	//------------------------------------------------------------
	//! 画面を構築する
	//------------------------------------------------------------
	private static void buildScreens()
	{
		// Every builder adds its top object to the canvas in call order, and later siblings in a
		// uGUI canvas draw over earlier ones, so this call order is the draw order: the ad ship
		// lowest and the common dialog at the end on top of everything.
		buildAdShip();
		buildExhibition();
		buildItemScene();
		buildLevelUpPromotion();
		buildLevelUpReward();
		// 報酬の資源アイコンは報酬画面の手前に出る
		sceneComponent<CityResGenEffectManager>().transform.SetSiblingIndex(canvas.childCount - 1);
		// Built only after the resource effect has been moved to the last child, so the continue
		// screen and every screen after it still draw above those icons.
		buildContinue();
		buildResult();
		// The menu's rating button is kept so the review prompt built below can be handed it; the
		// review prompt's own node has zero size.
		var rating = buildMenu();
		buildStore();
		buildDictionary();
		buildTutorial();
		buildLicense();
		buildHistory();
		buildIntroduction();
		set(node("AskReview", canvas, 0f, 0f, 0f, 0f).AddComponent<AskReviewSceneManager>(), "ratingButton", rating);
		// Must stay the last build call so the dialog covers every other screen.
		buildCommonDialog();
	}

	//------------------------------------------------------------
	//! 画面用の共通処理
	//------------------------------------------------------------

	// The object that holds a screen's manager; it stays active while the panel comes and goes.
	private static T manager<T>(string name) where T : Component
	{
		// The node is full screen (cWidth by cHeight) at the canvas centre, and the returned
		// component is the manager itself, whose transform then parents the screen's panel.
		return node(name, canvas, 0f, 0f, cWidth, cHeight).AddComponent<T>();
	}

	// A full-screen panel whose background takes the taps meant for what lies under it.
	private static SlideInSceneObjController screenPanel(string name, Transform parent)
	{
		// The panel is returned as its SlideInSceneObjController, which is what each manager
		// receives as "sceneObj" or a similar field.
		return image(name, parent, 0f, 0f, cWidth, cHeight).gameObject.AddComponent<SlideInSceneObjController>();
	}

	// The "back" button at the top left of a full-screen panel.
	private static void backButton(string name, Transform parent, UnityAction on_click)
	{
		// Text key "7005" labels every back button; only the callback and parent differ per
		// screen.
		button(name, parent, -420f, 860f, 200f, 160f, on_click, "7005");
	}

	// A secretary portrait, animated from GameVariables' sprites.
	private static SecretaryController secretary(string name, Transform parent, float x, float y, float w, float h)
	{
		// The image starts with the "secretary" sprite; the controller gets a reference to the
		// same Image so it can swap sprites on it.
		var img = image(name, parent, x, y, w, h, "secretary");
		var ctrl = img.gameObject.AddComponent<SecretaryController>();
		set(ctrl, "image", img);
		return ctrl;
	}

	/// <summary>
	/// A speech balloon image with its controller; text is added as a child label by the caller.
	/// </summary>
	private static BalloonController balloon(string name, Transform parent, float x, float y, float w, float h)
	{
		var img = image(name, parent, x, y, w, h, "balloon");
		// With raycasts off, taps on the balloon reach whatever lies behind it, such as the tips
		// secretary that opens and closes it.
		img.raycastTarget = false;
		return img.gameObject.AddComponent<BalloonController>();
	}

	// A rect that grows downward from its top edge (scroll contents, layout roots).
	private static RectTransform topAnchored(string name, Transform parent, float x, float top, float w)
	{
		// Height starts at 0 so the rect only gets size from its content or a layout that resizes
		// it.
		var rect = (RectTransform)node(name, parent, x, top, w, 0f).transform;
		// A pivot at the top centre keeps the top edge fixed while the height changes, so added
		// rows extend downward.
		rect.pivot = new Vector2(0.5f, 1f);
		return rect;
	}

	private static T sceneComponent<T>() where T : Component
	{
		// Inactive objects are searched too, and the first match in hierarchy order is returned;
		// if no such component exists anywhere under the canvas yet, the index throws, so callers
		// depend on that component having been built earlier.
		return canvas.GetComponentsInChildren<T>(true)[0];
	}

	//------------------------------------------------------------
	//! 広告船、展示用リセット
	//------------------------------------------------------------
	private static void buildAdShip()
	{
		// Placed near the top of the screen at y = 690.
		var ship = image("AdShip", canvas, 0f, 690f, 200f, 100f).gameObject.AddComponent<AdShipController>();
		set(ship, "duration", cAdShipWait);
		set(ship, "speed", cAdShipSpeed);
	}

	private static void buildExhibition()
	{
		// A top-left area 200 by 120 at (-440, 900).
		var area = image("ExhibitionArea", canvas, -440f, 900f, 200f, 120f);
		// Alpha 0 makes the area invisible; as an Image it can still be hit by taps while its
		// raycast target stays on.
		area.color = new Color(1f, 1f, 1f, 0f);
		area.gameObject.AddComponent<ExhibisionManager>();
	}

	//------------------------------------------------------------
	//! アイテム使用中の説明
	//------------------------------------------------------------
	private static void buildItemScene()
	{
		// Unlike the other screens, the item explanation uses a 400-high strip at the bottom (y =
		// -760) rather than a full-screen panel.
		var mgr = manager<ItemSceneManager>("ItemScene");
		var panel = image("ItemPanel", mgr.transform, 0f, -760f, cWidth, 400f).gameObject.AddComponent<SlideInSceneObjController>();
		set(mgr, "sceneObj", panel);
		set(mgr, "secretary", secretary("ItemSecretary", panel.transform, -400f, 0f, 240f, 340f));
		set(mgr, "explanationText", label("ItemExplanation", panel.transform, 100f, 70f, 760f, 200f));
		set(mgr, "craneCtrl", sceneComponent<CraneController>());
		set(mgr, "pickelCtrl", sceneComponent<PickelController>());
		// Cancel and undo sit side by side at y = -120; undo calls straight into the board's
		// UndoButtonController, and the manager gets only its GameObject.
		button("ItemCancelButton", panel.transform, 330f, -120f, 300f, 120f, mgr.Cancel, "7008");
		set(mgr, "undoExecButton", button("UndoExecButton", panel.transform, -30f, -120f, 300f, 120f, sceneComponent<UndoButtonController>().ExecUndo, "7009").gameObject);
	}

	//------------------------------------------------------------
	//! 街のレベルアップ (昇格と報酬)
	//------------------------------------------------------------
	private static void buildLevelUpPromotion()
	{
		// The promotion screen shows the achieved text, the next target, a three-row townscape and
		// a layer of animated residents.
		var mgr = manager<LevelUpPromotionSceneManager>("LevelUpPromotionScene");
		var panel = screenPanel("PromotionPanel", mgr.transform);
		set(mgr, "sceneObj", panel);
		set(mgr, "gameField", sceneComponent<GameFieldController>());
		set(mgr, "achievedText", label("PromotionAchievedText", panel.transform, 0f, 700f, 1000f, 200f));
		// The label object is handed over as a GameObject, not as a text, so the manager can show
		// or hide it as a whole.
		var next_label = label("PromotionNextTargetLabel", panel.transform, 0f, 540f, 600f, 80f, "7018");
		set(mgr, "nextTargetLabel", next_label.gameObject);
		set(mgr, "nextTargetText", label("PromotionNextTargetText", panel.transform, 0f, 440f, 1000f, 120f));

		// 街並み: 三行の建物画像 (住人は街並みの手前)
		var townscape = node("Townscape", panel.transform, 0f, 0f, cWidth, 600f).transform;
		// Rows sit at y = 200 - 150 * i, giving 200, 50 and -100 inside the townscape.
		var lines = new GameObject[3];
		for (int i = 0; i < lines.Length; ++i)
		{
			// Each row is 140 high, so with 150 between centres neighbouring rows leave a 10-unit
			// gap.
			lines[i] = node("BuildingLine" + i, townscape, 0f, 200f - 150f * i, cWidth, 140f);
			// Seven buildings per row at x = -420 + 140 * j, from -420 to 420, each 130 wide with
			// 10 between them.
			for (int j = 0; j < 7; ++j)
			{
				// Building images ignore taps, so they never block the panel.
				image("Building" + j, lines[i].transform, -420f + 140f * j, 0f, 130f, 130f, "building").raycastTarget = false;
			}
		}
		set(mgr, "buildingLines", lines);
		set(mgr, "residentRoot", node("Residents", panel.transform, 0f, -200f, cWidth, 400f).transform);

		// The resident is a template handed to the manager, not an object in the panel; its
		// instances go under the "Residents" node.
		var resident = prefab("Resident", 80f, 120f);
		// The image is created on the template before the controller so it can be given to the
		// controller as "image".
		var resident_image = resident.AddComponent<Image>();
		resident_image.sprite = sprite("resident");
		resident_image.raycastTarget = false;
		// The resident controller is configured with a range of 20 and a duration of 0.5.
		var resident_ctrl = resident.AddComponent<ResidentController>();
		set(resident_ctrl, "image", resident_image);
		set(resident_ctrl, "range", 20f);
		set(resident_ctrl, "duration", 0.5f);
		set(mgr, "residentPrehab", resident);
	}

	/// <summary>
	/// The reward screen shows a secretary with a message balloon above three boxes.
	/// </summary>
	private static void buildLevelUpReward()
	{
		// Built right after the promotion screen, so it draws above it.
		var mgr = manager<LevelUpRewardSceneManager>("LevelUpRewardScene");
		var panel = screenPanel("RewardPanel", mgr.transform);
		set(mgr, "sceneObj", panel);
		// The balloon is at (100, 500), to the right of the secretary at (-380, 300).
		var reward_balloon = balloon("RewardBalloon", panel.transform, 100f, 500f, 800f, 300f);
		// The message is a child of the balloon, so it moves and hides with it.
		label("RewardMessage", reward_balloon.transform, 0f, 0f, 700f, 200f, "7019");
		set(mgr, "balloon", reward_balloon);
		set(mgr, "secretary", secretary("RewardSecretary", panel.transform, -380f, 300f, 280f, 400f));

		// Three boxes at x = -330, 0 and 330, all at y = -200.
		var boxes = new LevelUpRewardBox[3];
		for (int i = 0; i < boxes.Length; ++i)
		{
			// Each 280-wide box leaves a 50-unit gap to its neighbour at 330 spacing.
			var obj = node("RewardBox" + i, panel.transform, -330f + 330f * i, -200f, 280f, 280f);
			// The CanvasGroup on each box lets the box's fade affect both of its images together.
			var box = obj.AddComponent<LevelUpRewardBox>();
			set(box, "canvasGroup", obj.AddComponent<CanvasGroup>());
			set(box, "closeImage", image("Closed", obj.transform, 0f, 0f, 280f, 280f, "box_close").gameObject);
			set(box, "openImage", image("Opened", obj.transform, 0f, 0f, 280f, 280f, "box_open").gameObject);
			// The closed and opened images share one spot; "Opened" is created later, so it draws
			// above "Closed" when both are active.
			boxes[i] = box;
		}
		set(mgr, "boxes", boxes);
	}

	//------------------------------------------------------------
	//! コンティニュー、リザルト、ヒント
	//------------------------------------------------------------
	private static void buildContinue()
	{
		// The continue screen has a message and two stacked buttons.
		var mgr = manager<ContinueSceneManager>("ContinueScene");
		var panel = screenPanel("ContinuePanel", mgr.transform);
		set(mgr, "sceneObj", panel);
		set(mgr, "messageText", label("ContinueMessage", panel.transform, 0f, 300f, 900f, 400f));
		// Yes and no are both wired straight to the manager's callbacks.
		button("ContinueYesButton", panel.transform, 0f, -150f, 700f, 160f, mgr.YesCallback, "7021");
		// The no button is 250 below yes.
		button("ContinueNoButton", panel.transform, 0f, -400f, 700f, 160f, mgr.NoCallback, "7022");
	}

	/// <summary>
	/// The result screen holds the score, the diamond award row, the action buttons and the tips
	/// panel.
	/// </summary>
	private static void buildResult()
	{
		// Built after the continue screen, so it draws above it.
		var mgr = manager<ResultSceneManager>("ResultScene");
		var panel = screenPanel("ResultPanel", mgr.transform);
		// p is a shorthand for the result panel's transform, the parent of most children below.
		var p = panel.transform;
		set(mgr, "sceneObj", panel);
		// These two labels have fixed text keys; the text beside each is filled in by the manager.
		label("ResultPopulationLabel", p, 0f, 800f, 600f, 80f, "7017");
		set(mgr, "scoreText", label("ResultScoreText", p, 0f, 700f, 800f, 120f));
		// The rank heading is text key "7016".
		label("ResultRankLabel", p, 0f, 580f, 600f, 80f, "7016");
		set(mgr, "rankText", label("ResultRankText", p, 0f, 490f, 800f, 100f));
		set(mgr, "dayText", label("ResultDayText", p, 0f, 380f, 800f, 80f));

		// ダイヤの獲得
		var to_diamond = image("ResultDiamondPanel", p, 0f, 200f, 900f, 200f).gameObject.AddComponent<SlideInSceneObjController>();
		set(mgr, "toDiamondObj", to_diamond);
		// The diamond icon is left of the added amount, with the bonus to its right.
		image("DiamondIcon", to_diamond.transform, -300f, 0f, 120f, 120f, "diamond");
		set(mgr, "addDiamondText", label("ResultAddDiamondText", to_diamond.transform, 0f, 0f, 300f, 120f).gameObject.AddComponent<SlideNumberEffectController>());
		// The bonus image carries its own controller, whose "Rate" label shows the multiplier
		// text.
		var bonus = image("DiamondBonus", to_diamond.transform, 300f, 0f, 200f, 120f, "bonus").gameObject.AddComponent<DiamondBonusController>();
		set(bonus, "rateText", label("Rate", bonus.transform, 0f, 0f, 200f, 120f));
		set(mgr, "diamondBonusCtrl", bonus);

		// ボタン (シェアでは隠す)
		var buttons = node("ResultButtons", p, 0f, -120f, cWidth, 360f).AddComponent<SlideInSceneObjController>();
		// This CanvasGroup is handed to the share button below as one of the objects it hides.
		var buttons_group = buttons.gameObject.AddComponent<CanvasGroup>();
		set(mgr, "buttonsObj", buttons);
		// Retry starts a new game through the system manager, not through the result manager.
		button("ResultRetryButton", buttons.transform, -270f, 80f, 480f, 160f, () => SystemManager.Instance.GoToGameWithSe(), "7001");
		set(mgr, "rewardButton", button("ResultRewardButton", buttons.transform, 270f, 80f, 480f, 160f, mgr.GoToRewardVideo, "7015"));
		// The button is made with no click action, because the ShareButton it must call does not
		// exist until the next line adds it.
		var share_button = button("ResultShareButton", buttons.transform, 0f, -110f, 480f, 120f, null, "7007");
		// The ShareButton sits on the same object as the button it listens to.
		var share = share_button.gameObject.AddComponent<ShareButton>();
		// This listener must be added after AddComponent, since share is null before that.
		share_button.onClick.AddListener(share.ClickCallback);

		// ヒント: 秘書をタップすると吹き出しを開け閉めする
		var tips_mgr = manager<TipsSceneManager>("TipsScene");
		// The tips panel is parented to the result panel, so it moves and hides with it, while its
		// manager is a separate full-screen object on the canvas.
		var tips = node("TipsPanel", p, 0f, -700f, cWidth, 500f).AddComponent<SlideInSceneObjController>();
		// Sharing hides this group and the buttons group together.
		var tips_group = tips.gameObject.AddComponent<CanvasGroup>();
		set(tips_mgr, "sceneObj", tips);
		// The secretary image itself carries the TipsController, so tapping the portrait is what
		// opens and closes the balloon.
		var tips_secretary = secretary("TipsSecretary", tips.transform, -380f, -20f, 280f, 420f);
		// The tips controller is given the balloon, its text and this secretary.
		var tips_ctrl = tips_secretary.gameObject.AddComponent<TipsController>();
		// The balloon ignores taps, so taps in its area pass through to what lies behind it.
		var tips_balloon = balloon("TipsBalloon", tips.transform, 150f, 40f, 720f, 380f);
		set(tips_ctrl, "balloon", tips_balloon);
		set(tips_ctrl, "text", label("TipsText", tips_balloon.transform, 0f, 0f, 660f, 320f));
		set(tips_ctrl, "secretary", tips_secretary);
		set(tips_mgr, "tipsCtrl", tips_ctrl);

		set(share, "hidingObj", new CanvasGroup[] { buttons_group, tips_group });
	}

	//------------------------------------------------------------
	//! メニューとそこから開く画面
	//------------------------------------------------------------
	private static RatingButton buildMenu()
	{
		// Built after the result screen and its tips, so it draws above them.
		var mgr = manager<MenuSceneManager>("MenuScene");
		// The menu panel parents every menu button.
		var panel = screenPanel("MenuPanel", mgr.transform);
		// p is a shorthand for the menu panel's transform.
		var p = panel.transform;
		set(mgr, "sceneObj", panel);
		// The title shares the top row (y = 820) with the close button at x = 420.
		label("MenuTitle", p, 0f, 820f, 600f, 120f, "7000");
		// The close button has no text key and leaves the menu through the system manager.
		button("MenuCloseButton", p, 420f, 820f, 160f, 160f, () => SystemManager.Instance.ExitFromMenu());
		// Retry goes through the menu manager; store, dictionary and tutorial go through the
		// system manager.
		button("MenuRetryButton", p, 0f, 600f, 760f, 140f, mgr.RetryGame, "7001");
		// Menu buttons are spaced 170 apart downward from y = 600.
		button("MenuStoreButton", p, 0f, 430f, 760f, 140f, () => SystemManager.Instance.GoToStore(), "7002");
		button("MenuDictionaryButton", p, 0f, 260f, 760f, 140f, () => SystemManager.Instance.GoToDictionary(), "7003");
		button("MenuTutorialButton", p, 0f, 90f, 760f, 140f, () => SystemManager.Instance.GoToTutorial(), "7004");

		// Made with no click action; the RatingButton added next supplies its callback.
		var rating_button = button("MenuRatingButton", p, -200f, -100f, 360f, 140f, null, "7006");
		var rating = rating_button.gameObject.AddComponent<RatingButton>();
		// The rating button is given "click" as its clickSeName.
		rating.clickSeName = "click";
		rating_button.onClick.AddListener(rating.ClickCallback);
		// The store link button has no text key and, like the rating button, gets its click action
		// after its controller exists.
		var link_button = button("MenuAppStoreLinkButton", p, 200f, -100f, 360f, 140f, null);
		var link = link_button.gameObject.AddComponent<AppStoreLinkController>();
		set(link, "androidAppId", "YOUR_ANDROID_APP_ID");
		link_button.onClick.AddListener(link.OnClick);

		// These lambdas look up LicenseSceneManager.Instance only when clicked, so the licence
		// screen being built after the menu does not matter.
		button("MenuCreditButton", p, -360f, -500f, 330f, 120f, () => LicenseSceneManager.Instance.EnterScene(), "6000");
		// Each licence button opens a different page of the same licence screen.
		button("MenuNotationCommercialButton", p, 0f, -500f, 330f, 120f, () => LicenseSceneManager.Instance.EnterNotationCommercialScene(), "6001");
		// The three licence buttons sit in one row at x = -360, 0 and 360.
		button("MenuNotationFundButton", p, 360f, -500f, 330f, 120f, () => LicenseSceneManager.Instance.EnterNotationFundScene(), "6003");
		// The rating button is returned for the review prompt wiring in buildScreens.
		return rating;
	}

	/// <summary>
	/// The store panel holds a diamond counter and a scrolling list of offers.
	/// </summary>
	private static void buildStore()
	{
		// Built after the menu, so it draws above it.
		var mgr = manager<StoreSceneManager>("StoreScene");
		// The store panel parents the back button, title, diamond counter and contents.
		var panel = screenPanel("StorePanel", mgr.transform);
		// p is a shorthand for the store panel's transform.
		var p = panel.transform;
		set(mgr, "sceneObj", panel);
		// The back button calls the store manager's own callback.
		backButton("StoreBackButton", p, mgr.BackButtonCallback);
		// Text key "7002" serves both this title and the menu's store button.
		label("StoreTitle", p, 0f, 860f, 400f, 120f, "7002");
		// The diamond icon sits left of the diamond count.
		image("StoreDiamondIcon", p, 220f, 860f, 80f, 80f, "diamond");
		set(mgr, "diamondText", label("StoreDiamondText", p, 380f, 860f, 220f, 100f).gameObject.AddComponent<SlideNumberEffectController>());

		// 広告削除と復元、その下に建物の商品を六列で並べる
		var contents = topAnchored("StoreContents", p, 0f, 760f, cWidth);
		set(mgr, "scrollViewContentsRoot", contents);
		set(mgr, "noAdsButton", button("StoreNoAdsButton", contents, -180f, -100f, 620f, 160f, mgr.PurchaseNoAd, "7013"));
		set(mgr, "noAdsPriceText", label("StoreNoAdsPriceText", contents, 350f, -100f, 300f, 100f));
		set(mgr, "restoreNoAdsButton", button("StoreRestoreButton", contents, 0f, -230f, 620f, 100f, mgr.RestorePurchases, "7014"));
		// The products root starts 300 below the top of the contents, under the no-ads (-100) and
		// restore (-230) rows.
		var products = topAnchored("StoreProducts", contents, 0f, -300f, cWidth);
		// The grid cell equals the product template's size (180 by 230), so each instance fills
		// exactly one cell.
		products.gameObject.AddComponent<GridLayoutGroup>().cellSize = new Vector2(180f, 230f);
		set(mgr, "productsRoot", products);

		// The product template is handed to the manager as "storeProductPrehab".
		var product = prefab("StoreProduct", 180f, 230f);
		// The controller and the background Image both sit on the template's root.
		var ctrl = product.AddComponent<StoreProductController>();
		set(ctrl, "bg", product.AddComponent<Image>());
		set(ctrl, "image", image("BuildingImage", product.transform, 0f, 45f, 110f, 110f, "building"));
		set(ctrl, "explanation", label("Explanation", product.transform, 0f, -30f, 170f, 50f));
		// The buy button and the toggle below share the spot (0, -85); the toggle is created
		// later, so it draws above the button when both are active.
		var buy = button("BuyButton", product.transform, 0f, -85f, 160f, 50f, ctrl.GoToPurchaseDialog);
		set(ctrl, "button", buy);
		set(ctrl, "priceText", label("Price", buy.transform, 0f, 0f, 160f, 50f));
		// The knob starts at x = -50, the same as offPosition.
		var toggle = image("Toggle", product.transform, 0f, -85f, 160f, 50f).gameObject.AddComponent<ToggleSwitchController>();
		set(toggle, "knob", image("Knob", toggle.transform, -50f, 0f, 60f, 50f).transform);
		set(toggle, "onPosition", new Vector3(50f, 0f, 0f));
		set(toggle, "offPosition", new Vector3(-50f, 0f, 0f));
		set(ctrl, "toggleButton", toggle);
		set(mgr, "storeProductPrehab", product);
	}

	/// <summary>
	/// The dictionary is a grid of building cells under a count.
	/// </summary>
	private static void buildDictionary()
	{
		// Built after the store, so it draws above it.
		var mgr = manager<DictionarySceneManager>("DictionaryScene");
		// The dictionary panel parents the back button, title, count and grid.
		var panel = screenPanel("DictionaryPanel", mgr.transform);
		// p is a shorthand for the dictionary panel's transform.
		var p = panel.transform;
		set(mgr, "sceneObj", panel);
		// Back exits through the dictionary manager.
		backButton("DictionaryBackButton", p, mgr.ExitScene);
		// Text key "7003" serves both this title and the menu's dictionary button.
		label("DictionaryTitle", p, 0f, 860f, 400f, 120f, "7003");
		set(mgr, "countText", label("DictionaryCountText", p, 380f, 860f, 260f, 100f));

		// 八列の表: 高さは DictionarySceneManager が建物の数から決める
		var contents = topAnchored("DictionaryContents", p, 0f, 760f, cWidth);
		// The same RectTransform is handed over three times, as the content transform, the grid's
		// object and the item root.
		var grid = contents.gameObject.AddComponent<GridLayoutGroup>();
		// The cell size equals the item template's size (135 by 150).
		grid.cellSize = new Vector2(135f, 150f);
		set(mgr, "contentTransform", contents);
		set(mgr, "gridLayoutGroup", grid);
		set(mgr, "itemsRoot", contents);

		// The item template is handed to the manager as "dictionaryItemPrehab".
		var item = prefab("DictionaryItem", 135f, 150f);
		// The template root holds both the controller and its background Image.
		var ctrl = item.AddComponent<DictionaryItemController>();
		set(ctrl, "bg", item.AddComponent<Image>());
		set(ctrl, "image", image("BuildingImage", item.transform, 0f, 0f, 110f, 110f, "building"));
		set(mgr, "dictionaryItemPrehab", item);
	}

	/// <summary>
	/// Builds the tutorial's two full-screen panels under one manager.
	/// </summary>
	private static void buildTutorial()
	{
		// 一覧と内容の二枚: どちらも画面外に退いて待つ
		var mgr = manager<TutorialSceneManager>("TutorialScene");
		// The select panel holds the back button, title and topic buttons.
		var select = screenPanel("TutorialSelectPanel", mgr.transform);
		set(mgr, "selectSceneObj", select);
		// Back from the list calls ExitSelectScene; back from a topic calls ExitContentsScene.
		backButton("TutorialBackButton", select.transform, mgr.ExitSelectScene);
		// Text key "7004" serves both this title and the menu's tutorial button.
		label("TutorialTitle", select.transform, 0f, 860f, 500f, 120f, "7004");
		// The list root is 900 wide and starts at y = 720.
		var buttons_root = topAnchored("TutorialSelectButtons", select.transform, 0f, 720f, 900f);
		// The list is laid out by a grid, not by hand.
		var grid = buttons_root.gameObject.AddComponent<GridLayoutGroup>();
		// A 900-wide cell in a 900-wide root gives one column; with 20 spacing, rows sit 170
		// apart.
		grid.cellSize = new Vector2(900f, 150f);
		// The 20-unit spacing applies between rows only.
		grid.spacing = new Vector2(0f, 20f);
		set(mgr, "selectButtonsRoot", buttons_root);

		// The select button template is handed to the manager as "selectButtonPrefab".
		var select_button = prefab("TutorialSelectButton", 900f, 150f);
		// Each instance's controller receives the button's clicks.
		var select_ctrl = select_button.AddComponent<TutorialSelectButton>();
		// The template's background uses the "TutorialSelectButton" sprite.
		select_button.AddComponent<Image>().sprite = sprite("TutorialSelectButton");
		// Adding the Button here, after the controller exists, lets its click go straight to that
		// controller's OnClick.
		select_button.AddComponent<Button>().onClick.AddListener(select_ctrl.OnClick);
		set(select_ctrl, "text", label("Title", select_button.transform, 0f, 0f, 860f, 130f));
		set(mgr, "selectButtonPrefab", select_button);

		// The second panel is separate from the list and shows the chosen topic.
		var contents = screenPanel("TutorialContentsPanel", mgr.transform);
		set(mgr, "contentsSceneObj", contents);
		// This back button returns from the contents panel.
		backButton("TutorialContentsBackButton", contents.transform, mgr.ExitContentsScene);
		// One page object per key in tutorialContentKeys.
		var tutorials = new GameObject[tutorialContentKeys.Length];
		// Each pass builds one page.
		for (int i = 0; i < tutorials.Length; ++i)
		{
			// Every page is the same 1000 by 1600 image at (0, -60), stacked on top of each other.
			tutorials[i] = image("Tutorial" + i, contents.transform, 0f, -60f, 1000f, 1600f).gameObject;
			// The label takes its text key from tutorialContentKeys at the same index.
			label("Text", tutorials[i].transform, 0f, 500f, 900f, 400f, tutorialContentKeys[i]);
		}
		set(mgr, "tutorials", tutorials);
	}

	/// <summary>
	/// The licence screen's title and content text are set by its manager.
	/// </summary>
	private static void buildLicense()
	{
		// Built after the tutorial, so it draws above it.
		var mgr = manager<LicenseSceneManager>("LicenseScene");
		// The licence panel parents the back button, title and content.
		var panel = screenPanel("LicensePanel", mgr.transform);
		set(mgr, "sceneObj", panel);
		// Back exits through the licence manager.
		backButton("LicenseBackButton", panel.transform, mgr.ExitScene);
		set(mgr, "title", label("LicenseTitle", panel.transform, 0f, 860f, 560f, 120f));
		set(mgr, "content", label("LicenseContent", panel.transform, 0f, -60f, 1000f, 1600f));
	}

	/// <summary>
	/// The history panel has only a back button here.
	/// </summary>
	private static void buildHistory()
	{
		// Built after the licence screen, so it draws above it.
		var mgr = manager<HistorySceneManager>("HistoryScene");
		// The history panel parents the back button.
		var panel = screenPanel("HistoryPanel", mgr.transform);
		set(mgr, "sceneObj", panel);
		// Back exits through the history manager.
		backButton("HistoryBackButton", panel.transform, mgr.ExitScene);
	}

	//------------------------------------------------------------
	//! 初回の説明: 吹き出しの中のページをタップで送る
	//------------------------------------------------------------
	private static void buildIntroduction()
	{
		// Built after history and before the common dialog.
		var mgr = manager<IntroductionSceneManager>("IntroductionScene");
		// The introduction panel parents every introduction element.
		var panel = screenPanel("IntroductionPanel", mgr.transform);
		// p is a shorthand for the introduction panel's transform.
		var p = panel.transform;
		set(mgr, "sceneObj", panel);
		set(mgr, "secretary", secretary("IntroductionSecretary", p, -360f, -700f, 300f, 440f));
		set(mgr, "pageText", label("IntroductionPageText", p, 380f, -860f, 200f, 80f));
		set(mgr, "pleaseTapObj", label("IntroductionPleaseTap", p, 100f, -720f, 500f, 80f, "7020").gameObject);
		// The balloon is also given to the manager as its RectTransform, so the manager can move
		// or size it.
		var intro_balloon = balloon("IntroductionBalloon", p, 0f, 100f, 1000f, 600f);
		set(mgr, "balloon", intro_balloon);
		set(mgr, "balloonRect", (RectTransform)intro_balloon.transform);

		// 後半のページは図入り (言語ごとの画像)
		var contents = new GameObject[6];
		// Six pages in all, built one per pass.
		for (int i = 0; i < contents.Length; ++i)
		{
			// Every page is the same 1000 by 600 node inside the balloon.
			contents[i] = node("Page" + i, intro_balloon.transform, 0f, 0f, 1000f, 600f);
			// Page i takes text key 1500 + i, giving "1500" to "1505".
			label("Text", contents[i].transform, 0f, 160f, 900f, 240f, (1500 + i).ToString());
			// Pages 0 and 1 have text only; pages 2 to 5 also get a figure.
			if (i >= 2)
			{
				// The figure sits 350 below the page centre and holds two 800 by 800 images for
				// LocalImageSwitch to choose between.
				var figure = node("Figure", contents[i].transform, 0f, -350f, 800f, 800f).AddComponent<LocalImageSwitch>();
				// Sprite names follow the page index, such as "introduction2_jp".
				figure.imageJP = image("ImageJP", figure.transform, 0f, 0f, 800f, 800f, "introduction" + i + "_jp").gameObject;
				// The other image uses the same pattern, such as "introduction2_en".
				figure.imageGlb = image("ImageGlobal", figure.transform, 0f, 0f, 800f, 800f, "introduction" + i + "_en").gameObject;
			}
		}
		set(mgr, "contents", contents);
	}

	//------------------------------------------------------------
	//! 共通ダイアログ (最前面)
	//------------------------------------------------------------
	private static void buildCommonDialog()
	{
		// The dialog node is made directly, not through manager, because it carries two managers.
		var obj = node("CommonDialog", canvas, 0f, 0f, cWidth, cHeight);
		// CommonDialogManager owns the panel, the message and the yes and no callbacks.
		var dialog = obj.AddComponent<CommonDialogManager>();
		// CommonDialogManagerEx holds the yes, no, loading and X objects.
		var dialog_ex = obj.AddComponent<CommonDialogManagerEx>();
		// The panel is full screen and blocks taps on everything beneath it while it is shown.
		var panel = image("DialogPanel", obj.transform, 0f, 0f, cWidth, cHeight, "dialog_bg");
		// The panel is tinted black at half opacity.
		panel.color = new Color(0f, 0f, 0f, 0.5f);
		// The dialog starts hidden.
		panel.gameObject.SetActive(false);
		// The window is 900 by 640 at the centre of the panel.
		var window = image("DialogWindow", panel.transform, 0f, 0f, 900f, 640f).transform;
		set(dialog, "dialogObj", panel.gameObject);
		set(dialog, "messageText", label("DialogMessage", window, 0f, 120f, 820f, 320f));
		set(dialog_ex, "yesButton", button("DialogYesButton", window, -220f, -200f, 360f, 140f, dialog.YesButtonCallback, "9000").gameObject);
		set(dialog_ex, "noButton", button("DialogNoButton", window, 220f, -200f, 360f, 140f, dialog.NoButtonCallback, "9001").gameObject);
		set(dialog_ex, "loadingObj", label("DialogLoading", window, 0f, -200f, 600f, 140f, "9002").gameObject);
		set(dialog_ex, "xButton", button("DialogXButton", window, 0f, -200f, 360f, 140f, dialog.NoButtonCallback, "9003").gameObject);
	}
}
