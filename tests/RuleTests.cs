/*
 * Tests of the rules the jobs rest on (issue 6's second list): each takes a path that the job tests
 * do not, and fails when that rule, branch or error path breaks.
 */
using System;
using System.Linq;
using ELDETEC;
using UnityEngine;
using Xunit;

/// <summary>
/// Base for the rule tests. resources() leaves out population so it lines up with the three-entry
/// costs; finishes() asks for a finish judgement.
/// </summary>
public abstract class RuleTest : GameTest
{
	protected static int[] resources() { return new[] { city.Coin, city.Wood, city.Screw }; }

	// Asks for a finish judgement as the settled stock does; true when the game ends.
	protected static bool finishes()
	{
		Player.ContextMenu("GameSceneManager", "RequestJudgeFinish");
		Player.Wait(0.2f);
		// The game counts as ended when the finished effect is shown 0.2 seconds after the
		// judgement.
		return shown("FinishedTextEffect");
	}
}

public class BoardRuleTests : RuleTest
{
	[Fact]
	public void APairCostsSevenTenthsOfItsUnitsRoundedUpAndOneShortResourceKeepsItInTheStock()
	{
		start();
		int i = Array.FindIndex(stock.CurrStockArray, b => b.Units.Count == 2);
		// The pair must be among the first three slots.
		Assert.InRange(i, 0, 2);
		var pair = stock.CurrStockArray[i];
		// The cost table is indexed by type, level and resource; below, the house uses row 0 and
		// the shop row 1.
		pair.Units[0].Set(EBlockType.house, 1);
		pair.Units[1].Set(EBlockType.shop, 2);
		pair.CalcCost();
		var table = GameVariables.Instance.PurchaseCostTable;
		// Both units' costs are summed, then multiplied by 7/10 and rounded up in integer
		// arithmetic. For example, 10 gives (70+9)/10 = 7, and 11 gives (77+9)/10 = 8, the ceiling
		// of 7.7.
		var cost = Enumerable.Range(0, 3).Select(r => ((table[0][1][r] + table[1][2][r]) * 7 + 9) / 10).ToArray();
		Assert.Equal(cost, pair.Costs);

		// One coin short makes the pair unbuyable, and only the coin icon blinks.
		setResources(cost[0] - 1, 100, 100);
		Assert.False(pair.IsPurchasable);
		Assert.Equal(new[] { true, false, false }, (bool[])field(city, "isBlink"));

		setResources(cost[0], 100, 100);
		Assert.Equal(new[] { false, false, false }, (bool[])field(city, "isBlink"));
		// the upper unit would stand on the closed Slot_2_0
		place("StockSlot" + i, "Slot_2_1");
		Player.Wait(0.5f);
		Assert.Null(board.GetFieldState(2, 1));
		Assert.Same(pair, stock.CurrStockArray[i]);
		Assert.Equal(new[] { cost[0], 100, 100 }, resources());
		// Placed at 2,2, the lower unit (the house) takes 2,2 and the upper unit (the shop) takes
		// 2,1; coin drops to exactly zero.
		place("StockSlot" + i, "Slot_2_2");
		Player.Frame(2);
		Assert.Equal(EBlockType.house, board.GetFieldState(2, 2).BlockType);
		Assert.Equal(EBlockType.shop, board.GetFieldState(2, 1).BlockType);
		Assert.Equal(new[] { 0, 100 - cost[1], 100 - cost[2] }, resources());
	}

	[Fact]
	public void OnlyEqualTypeAndLevelLinkAndTheMergeGainsTheBonusOfItsLinkCount()
	{
		start();
		// Six level-0 houses form one connected group: a row from 1,2 to 4,2, plus 2,3 and 3,3.
		foreach (var (x, y) in new[] { (1, 2), (2, 2), (3, 2), (4, 2), (2, 3), (3, 3) })
		{
			board.PutBlockOn(x, y, EBlockType.house, 0, 1);
		}
		// Two neighbours that differ, a level-1 house and a shop; both must stay out of the link.
		board.PutBlockOn(2, 1, EBlockType.house, 1, 2);
		board.PutBlockOn(3, 1, EBlockType.shop, 0, 1);
		// Two linked level-9 houses that must not be mergeable. A tap on them neither levels them,
		// removes the partner, nor passes a day.
		board.PutBlockOn(2, 4, EBlockType.house, 9, 512);
		board.PutBlockOn(3, 4, EBlockType.house, 9, 512);
		Player.Frame(2);
		var root = board.GetFieldState(2, 2);
		Assert.Equal(6, root.GetLinkCount());
		Assert.Equal(0, board.GetFieldState(2, 1).GetLinkCount());
		Assert.Equal(0, board.GetFieldState(3, 1).GetLinkCount());
		Assert.False(board.GetFieldState(2, 4).IsMergable());

		Player.Tap("Slot_2_4");
		Player.Wait(2f);
		Assert.Equal(9, board.GetFieldState(2, 4).Level);
		Assert.NotNull(board.GetFieldState(3, 4));
		Assert.Equal(1, GameVariables.Instance.Turn);

		Player.Tap("Slot_2_2");
		// The bonus for a link of six.
		float bonus = GameVariables.Instance.LinkBonusTable[6];
		string text = null;
		// Polls up to 90 frames until the level-up text appears, so the text is caught while it is
		// shown.
		for (int n = 0; n < 90 && text == null; n++, Player.Frame())
		{
			text = screenLine(root.name + "/LevelUpText");
		}
		Assert.EndsWith("x " + bonus + "\"", text);
		Player.Wait(6f);
		// Expected experience is six times the bonus, rounded up after taking off 0.001 so float
		// noise just above a whole number does not add one. For example, a bonus of 1.5 gives
		// 8.999, whose ceiling is 9.
		int exp = (int)Math.Ceiling(6 * bonus - 0.001f);
		Assert.Equal(exp, root.Experience);
		Assert.Equal(GameVariables.Instance.CalcBuildingLevel(exp), root.Level);
		// The bonus must lift the level above what six plain experience points reach.
		Assert.True(root.Level > GameVariables.Instance.CalcBuildingLevel(6));
		foreach (var (x, y) in new[] { (1, 2), (3, 2), (4, 2), (2, 3), (3, 3) })
		{
			Assert.Null(board.GetFieldState(x, y));
		}
		// The level-1 house beside the group is kept unchanged.
		Assert.Equal(1, board.GetFieldState(2, 1).Level);
		Assert.Equal(0, root.GetLinkCount());
		Assert.Equal(1, GameVariables.Instance.MergeCount);
	}

	[Fact]
	public void TheRestoredPopulationSetsCityLevelDeadlineAndNextTarget()
	{
		start();
		var data = new GameStateData();
		// Each round starts from the current save and changes only its population.
		data.ReadFromString(PlayerPrefs.GetString(PrefKeys.gameStateData));
		// Maps population to level, deadline day and next target. The pairs sit on both sides of
		// the boundaries: 9 is level 1 but 10 is level 2, and 29999 is level 18 but 30000 is level
		// 19.
		foreach (var (people, level, deadline, next) in new[] { (9, 1, 15, 10), (10, 2, 30, 25), (29999, 18, 600, 30000), (30000, 19, 900, 100000) })
		{
			data.Population = people;
			PlayerPrefs.SetString(PrefKeys.gameStateData, data.ConvertToString());
			start();
			Assert.Equal("Lv. " + level, shownText("LevelText"));
			Assert.Equal("Deadline: day " + deadline, shownText("DeadlineText"));
			Assert.Equal(next.ToString(), shownText("NextLevelPopulationText"));
			// Days left are one fewer than the deadline day, e.g. 14 for day 15.
			Assert.Equal(deadline - 1, GameVariables.Instance.GetLeftDaysForDeadline());
		}
	}

	[Fact]
	public void TheStockBagDealsSixSinglesAndThreePairsInEveryNineBlocks()
	{
		start();
		var types = stock.CurrStockArray.Select(b => b.TypeIndex).ToList();
		// The first four blocks plus 14 deals make 18, two whole bags of nine, so the bag index
		// ends back at 0.
		for (int n = 0; n < 14; n++)
		{
			var row = stock.CurrStockArray.ToArray();
			Player.ContextMenu("StockFieldController", "RemoveOneBlock");
			Player.ContextMenu("StockFieldController", "ShiftArray");
			Player.ContextMenu("StockFieldController", "AddOneBlock");
			Player.Frame();
			var now = stock.CurrStockArray;
			// Unity's == reports a destroyed object as null even though the reference itself
			// remains.
			Assert.True(row[0] == null, "the front block is destroyed");
			Assert.Equal(row.Skip(1), now.Take(3));
			// TypeIndex 0 is a single and 1 is a pair; the unit count is always TypeIndex + 1.
			Assert.Equal(now[3].TypeIndex + 1, now[3].Units.Count);
			types.Add(now[3].TypeIndex);
		}
		Assert.Equal(0, stock.RandomTypeWorkIndex);
		Assert.Equal(new[] { 6, 6 }, new[] { types.Take(9).Count(t => t == 0), types.Skip(9).Count(t => t == 0) });
		Assert.Equal(new[] { 3, 3 }, new[] { types.Take(9).Count(t => t == 1), types.Skip(9).Count(t => t == 1) });
	}
}

public class GameRuleTests : RuleTest
{
	[Fact]
	public void FinishReasonsAreJudgedInOrderAndItemsOrMergesKeepTheGameGoing()
	{
		start();
		// Day 15 is the last day before the level-1 deadline passes.
		GameVariables.Instance.SetTurn(15);
		Assert.False(finishes(), "the deadline day itself is still played");
		fillBoard();
		// With 5 of each resource the dozer can still clear a slot, so a full board alone does not
		// end the game.
		setResources(5, 5, 5);
		Assert.False(finishes(), "the dozer is affordable");
		Assert.True(shown("DozerButton/Blink"));
		setResources(3, 3, 3);
		// A level-0 house at 3,2 makes a merge possible and a shop takes it away again;
		// UpdateFieldState makes each change count.
		board.GetFieldState(3, 2).Set(EBlockType.house, 0);
		board.UpdateFieldState();
		Assert.False(finishes(), "a merge is possible");
		board.GetFieldState(3, 2).Set(EBlockType.shop, 0);
		board.UpdateFieldState();
		// With the board full and day 16 past the deadline, cantDrop is reported, so it is judged
		// before overTurn.
		GameVariables.Instance.SetTurn(16);
		Assert.True(finishes());
		Assert.Equal(EFinishReason.cantDrop, GameSceneManager.Instance.FinishReason);

		start();
		// Reaching the goal wins over both empty resources and the passed deadline.
		city.Population = CityResources.cGoalPopulation;
		setResources(0, 0, 0);
		GameVariables.Instance.SetTurn(16);
		Assert.True(finishes());
		Assert.Equal(EFinishReason.successed, GameSceneManager.Instance.FinishReason);

		start();
		setResources(0, 0, 0);
		// Empty resources win over the passed deadline.
		GameVariables.Instance.SetTurn(16);
		Assert.True(finishes());
		Assert.Equal(EFinishReason.cantBuy, GameSceneManager.Instance.FinishReason);

		// the shown blocks are too dear but the next one is not: the proceed button saves the game once
		start();
		foreach (var block in stock.CurrStockArray.Take(3))
		{
			// Level-9 houses make the first three blocks too dear for 10 of each, while the fourth
			// is left as dealt.
			foreach (var unit in block.Units) unit.Set(EBlockType.house, 9);
			block.CalcCost();
		}
		setResources(10, 10, 10);
		Assert.False(finishes());
		Assert.True(shown("ProceedButton/Blink"));
		// Once the proceed button has been used that day, the game ends for lack of resources.
		find<ProceedStockButtonController>().MakeHaveUsed();
		Assert.True(finishes());
		Assert.Equal(EFinishReason.cantBuy, GameSceneManager.Instance.FinishReason);
	}

	[Fact]
	public void ContinuingPastTheDeadlineStillEndsAt100000PeopleAndOtherReasonsStillEnd()
	{
		start();
		GameVariables.Instance.SetTurn(16);
		Assert.True(finishes());
		Player.Wait(4f);
		// The message shows \n exactly as shownText writes it.
		Assert.Equal("The deadline has passed\\nWatch a video to play on with no deadline?", shownText("ContinueMessage"));
		Player.Tap("ContinueYesButton");
		Player.Wait(1.5f);
		Assert.True(GameVariables.Instance.IsIgnoreDeadline);
		Assert.False(shown("DeadlineText"));
		Assert.False(shown("ContinuePanel"));
		var history = PlayerPrefs.GetString(PrefKeys.cityHistory);
		// The first finish leaves one history entry; the later goal finish must leave the history
		// unchanged.
		Assert.Single(history.Split('\n', StringSplitOptions.RemoveEmptyEntries));

		// a day that passes two targets jumps two levels; the promotion shows no next target
		city.Population = 30;
		build();
		Assert.Equal("You reached 25 people!", shownText("PromotionAchievedText"));
		Assert.False(shown("PromotionNextTargetText"));
		Player.Wait(3f);
		Player.Tap("RewardBox0");
		Player.Wait(4f);
		Assert.Equal("Lv. 3", shownText("LevelText"));
		Assert.Equal(16, board.Slots.Cast<SlotController>().Count(s => s.gameObject.activeSelf));
		// The deadline stays hidden after levelling up.
		Assert.False(shown("DeadlineText"));
		Assert.False(shown("RewardPanel"));

		city.Population = CityResources.cGoalPopulation;
		Assert.True(finishes());
		Assert.Equal(EFinishReason.successed, GameSceneManager.Instance.FinishReason);
		Player.Wait(8f);
		Assert.StartsWith("100,000 people!", shownText("ContinueMessage"));
		Player.Tap("ContinueYesButton");
		Player.Wait(1.5f);
		Assert.True(GameVariables.Instance.IsIgnore100000people);
		Assert.False(finishes());
		// Playing on past the goal adds no second history entry.
		Assert.Equal(history, PlayerPrefs.GetString(PrefKeys.cityHistory));

		// cantBuy offers no continue and goes straight to the result.
		setResources(0, 0, 0);
		Assert.True(finishes());
		Assert.Equal(EFinishReason.cantBuy, GameSceneManager.Instance.FinishReason);
		Player.Wait(5f);
		Assert.False(shown("ContinuePanel"));
		Assert.True(shown("ResultPanel"));
	}

	[Fact]
	public void APlayedStateIsSavedAndRestoredValueForValue()
	{
		start();
		GameVariables.Instance.AddNumDiamond(100);
		build();
		Player.Tap("UndoButton");
		Player.Wait(1f);
		Player.Tap("UndoExecButton");
		Player.Wait(1f);
		build();
		// The day's actions cover undo, proceed, dozer and a level-2 factory with 6 experience, so
		// each of these counters goes into the save.
		board.PutBlockOn(3, 2, EBlockType.forest, 1, 3);
		Player.Tap("ProceedButton");
		Player.Wait(2f);
		Player.Tap("DozerButton");
		Player.Wait(1f);
		Player.Tap("Slot_3_2");
		Player.Wait(2f);
		board.PutBlockOn(3, 3, EBlockType.factory, 2, 6);
		GameSceneManager.Instance.EnableIgnoreDeadline();
		// The state is saved through the context menu; parsing it and writing it back must give
		// the same string.
		Player.ContextMenu("GameSceneManager", "SaveCurrentState");
		var saved = PlayerPrefs.GetString(PrefKeys.gameStateData);
		var data = new GameStateData();
		data.ReadFromString(saved);
		Assert.Equal(saved, data.ConvertToString());
		// The crane is unused and the dozer was used once.
		Assert.Equal(new[] { 0, 1 }, data.ItemCount);
		Assert.Equal(1, data.UndoCount);
		Assert.True(data.IsIgnoreDeadline);

		start();
		Assert.Equal(saved, PlayerPrefs.GetString(PrefKeys.gameStateData));
		Assert.Equal(6, board.GetFieldState(3, 3).Experience);
		Assert.False(shown("DeadlineText"));
		// One dozer use raises its price from 5 to 7, and one undo raises its price from 40 to 80;
		// both are restored from the save.
		Assert.Equal("7", shownText("DozerButton/Price"));
		Assert.Equal("80", shownText("UndoButton/Price"));
	}

	[Fact]
	public void TheUndoPriceDoublesAndItNeedsANewDayAndEnoughDiamonds()
	{
		start();
		var undo = find<UndoButtonController>();
		GameVariables.Instance.AddNumDiamond(100);
		build();
		Player.Tap("UndoButton");
		Player.Wait(1f);
		// The first undo costs 40.
		Assert.Equal("Go back to the previous day for 40 diamonds?", shownText("ItemExplanation"));
		Player.Tap("UndoExecButton");
		Player.Wait(1f);
		// Back on day 1 there is no earlier day to return to.
		Assert.False(undo.IsClickable(), "no earlier day to go back to");
		build();
		// 100 - 40 = 60, below the new price of 80. Twenty more diamonds make the button clickable
		// after one frame.
		Assert.Equal(60, GameVariables.Instance.NumDiamond);
		Assert.False(undo.IsClickable(), "60 diamonds do not pay 80");
		GameVariables.Instance.AddNumDiamond(20);
		Player.Frame();
		Assert.True(undo.IsClickable());
		Player.Tap("UndoButton");
		Player.Wait(1f);
		Assert.Equal("Go back to the previous day for 80 diamonds?", shownText("ItemExplanation"));
		Player.Tap("UndoExecButton");
		Player.Wait(1f);
		Assert.Equal(0, GameVariables.Instance.NumDiamond);
		Assert.Equal(1, GameVariables.Instance.Turn);
		// Spending 80 leaves 0 and doubles the price to 160.
		Assert.Equal("160", shownText("UndoButton/Price"));
	}
}

public class ServiceRuleTests : RuleTest
{
	/// <summary>
	/// Finds a product by its building id through the manager's parallel arrays productIds and
	/// productCtrls.
	/// </summary>
	static StoreProductController product(int id)
	{
		var ids = (int[])field(StoreSceneManager.Instance, "productIds");
		return ((StoreProductController[])field(StoreSceneManager.Instance, "productCtrls"))[Array.IndexOf(ids, id)];
	}

	static void tap(StoreProductController product, string part)
	{
		tap((Component)field(product, part));
	}

	static bool isOn(StoreProductController product)
	{
		// Reads the toggle's nextState field as text.
		return field(field(product, "toggleButton"), "nextState").ToString() == "on";
	}

	[Fact]
	public void OneStoreBuildingIsInUsePerTypeAndLevelAndItChangesTheFieldsYield()
	{
		start();
		board.PutBlockOn(2, 2, EBlockType.house, 2, 4);
		GameVariables.Instance.AddNumDiamond(250);
		Player.Tap("MenuButton");
		Player.Wait(1f);
		Player.Tap("MenuStoreButton");
		Player.Wait(1f);
		var diamond = product(40);
		var resource = product(64);

		// Answering No leaves the diamonds and keeps building 40 closed.
		tap(diamond, "button");
		Assert.Equal("Buy this building?", shownText("DialogMessage"));
		Player.Tap("DialogNoButton");
		Player.Wait(1f);
		Assert.Equal(250, GameVariables.Instance.NumDiamond);
		Assert.False(GameVariables.Instance.IsBuildingOpen(40));

		tap(diamond, "button");
		Player.Tap("DialogYesButton");
		Player.Wait(1f);
		tap(resource, "button");
		Player.Tap("DialogYesButton");
		Player.Wait(1f);
		// 250 - 100 - 100 = 50: buildings 40 and 64 each cost 100. The last one bought, 64, is put
		// in use for level-2 houses.
		Assert.Equal(50, GameVariables.Instance.NumDiamond);
		Assert.Equal(64, GameVariables.Instance.GetUsingBuilding(EBlockType.house, 2));
		Assert.True(isOn(resource));
		Assert.False(isOn(diamond));
		Assert.False(((UnityEngine.UI.Button)field(product(52), "button")).interactable, "100 diamonds with 50");
		// Building 64 raises the level-2 house's income to 5; switching to 40 gives 4.
		Assert.Equal(5, board.GetFieldState(2, 2).GetTotalIncome());

		tap(diamond, "toggleButton");
		Assert.Equal(40, GameVariables.Instance.GetUsingBuilding(EBlockType.house, 2));
		Assert.False(isOn(resource));
		Assert.Equal(4, board.GetFieldState(2, 2).GetTotalIncome());
		// Toggling 40 off as well leaves no enhanced building, and the field shows entry 2's plain
		// sprite.
		tap(diamond, "toggleButton");
		Assert.False(GameVariables.Instance.IsExistEnhancedBuilding());
		Assert.Same(BuildingData.Datas[2].sprite, ((UnityEngine.UI.Image)field(board.GetFieldState(2, 2), "typeIconImage")).sprite);
	}

	[Fact]
	public void TextsFollowTheChosenLanguageAndFillTheirTags()
	{
		try
		{
			// The day, deadline and crane label must appear in Japanese; English is put back in
			// finally.
			Config.ChangeLanguage(SystemLanguage.Japanese);
			start();
			Assert.Equal("1日目", shownText("TurnText"));
			Assert.Equal("期限：15日目", shownText("DeadlineText"));
			Assert.Equal("クレーン", shownText("CraneButton/Label"));
		}
		finally
		{
			Config.ChangeLanguage(SystemLanguage.English);
		}
	}

	[Fact]
	public void WithoutANetworkThePlayRecordFailsAndTheAdShipStaysAway()
	{
		try
		{
			// GAME_NETWORK=none cuts the network. The ship stays at 1500 after 31 seconds, and
			// both sending and receiving the play record report failed.
			Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
			start();
			var ship = find<AdShipController>();
			Player.Wait(31f);
			Assert.Equal(1500f, ship.transform.localPosition.x);
			setResources(0, 0, 0);
			Assert.True(finishes());
			Player.Wait(4f);
			Assert.Equal(PlayRecordManager.ESendState.failed, PlayRecordManager.Instance.SendState);
			Player.ContextMenu("PlayRecordManager", "ReceivePlayRecord");
			Assert.Equal(PlayRecordManager.EReceiveState.failed, PlayRecordManager.Instance.ReceiveState);

			// Clearing the variable brings the network back, and the ship sets sail within half a
			// second.
			Environment.SetEnvironmentVariable("GAME_NETWORK", null);
			Player.Wait(0.5f);
			Assert.True(ship.transform.localPosition.x < 1500f, "the ship sets sail once the network is back");
		}
		finally
		{
			// Cleared again so the tests that follow keep the network.
			Environment.SetEnvironmentVariable("GAME_NETWORK", null);
		}
	}
}
