/*
 * Job tests for the board (JOBS.md 1-10 and 13): each plays its job from the start the README's way
 * and fails when that job breaks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the board's jobs through the Player input helpers, then checks the game's singletons and
/// the printed screen; each fact begins with its own start() call.
/// </summary>
public class JobsBoardTests : GameTest
{
	/// <summary>
	/// Population, coin, wood and screw, in that order. PlacingAStockBlockPaysDaysAndYields relies
	/// on this order matching a block type cast to int, the same order as the Income_ names it
	/// builds.
	/// </summary>
	static int[] resources() { return new[] { city.Population, city.Coin, city.Wood, city.Screw }; }

	/// <summary>
	/// Describes a stock block by its contents, e.g. a pair of level-0 houses gives
	/// "house0,house0". This lets a row be compared across a restart by content rather than by
	/// object reference.
	/// </summary>
	static string units(BlockController block) { return string.Join(",", block.Units.Select(u => u.BlockType + "" + u.Level)); }

	[Fact]
	public void FirstLaunchShowsTheIntroductionOnceAndTapsPageThroughIt()
	{
		start(false);
		// Each of the six pages waits 1.5 seconds so its "n/6" counter can be read before the tap
		// moves on. After the sixth tap the panel must be gone.
		for (int page = 1; page <= 6; page++)
		{
			Player.Wait(1.5f);
			Assert.EndsWith("\"" + page + "/6\"", screenLine("IntroductionPageText"));
			Player.Tap("IntroductionPanel");
		}
		Player.Wait(2f);
		Assert.False(shown("IntroductionPanel"));
		Assert.Equal(1, PlayerPrefs.GetInt(PrefKeys.hasSeenIntroduction));
		// A second launch must skip the introduction, because the hasSeenIntroduction flag
		// outlives the restart.
		start(false);
		Player.Wait(2f);
		Assert.False(shown("IntroductionPanel"));
	}

	[Fact]
	public void PlacingAStockBlockPaysDaysAndYields()
	{
		start();
		var row = stock.CurrStockArray.ToArray();
		var type = row[0].Units[0].BlockType;
		// Costs hold three entries, for coin, wood and screw; population is never paid.
		var cost = row[0].Costs.ToArray();
		var before = resources();
		place("StockSlot0", "Slot_2_2");
		Player.Wait(1.5f);
		// Checked half-way, while the yield icon is still flying and before the day settles.
		Assert.True(shown("ResIconEffect(Clone)/Icon"), "flying icon");
		Player.Wait(3.5f);
		Assert.Equal(type, board.GetFieldState(2, 2).BlockType);
		var yield = new int[4];
		// Only the resource of the placed type gains one. For example, a type that casts to 2 adds
		// one wood and leaves every other yield at zero.
		yield[(int)type] = 1;
		// Each paid resource ends as before minus cost plus yield; population only gains its
		// yield.
		Assert.Equal(new[] { before[0] + yield[0], before[1] - cost[0] + yield[1], before[2] - cost[1] + yield[2], before[3] - cost[2] + yield[3] }, resources());
		Assert.Equal(2, GameVariables.Instance.Turn);
		Assert.EndsWith("\"Day 2\"", screenLine("TurnText"));
		Assert.EndsWith("\"1\"", screenLine("Income_" + new[] { "people", "coin", "wood", "screw" }[(int)type]));
		var now = stock.CurrStockArray;
		// The front block has left the row, the other three moved up one place, and a new block
		// fills the fourth slot.
		Assert.Equal(row.Skip(1), now.Take(3));
		Assert.DoesNotContain(now[3], row);

		// two neighbouring gaps close without losing the block behind them
		row = stock.CurrStockArray.ToArray();
		stock.RemoveStockedBlock(row[1]);
		stock.RemoveStockedBlock(row[2]);
		// RequestArrange closes the gaps through an animation, so the row is read only after the
		// wait.
		stock.RequestArrange();
		Player.Wait(3f);
		Assert.Equal(new[] { row[0], row[3] }, stock.CurrStockArray.Take(2));
		Assert.DoesNotContain(null, stock.CurrStockArray);
		// a block from outside dropped on the last slot of a row with one gap goes behind the others
		row = stock.CurrStockArray.ToArray();
		stock.RemoveStockedBlock(row[1]);
		// Drop picks the landing slot from the block's position. Placed over the last slot, the
		// block that came from index 1 ends behind row[3].
		row[1].CachedTransform.position = row[3].CachedTransform.position;
		Assert.True(stock.Drop(row[1]));
		Assert.Equal(new[] { row[0], row[2], row[3], row[1] }, stock.CurrStockArray);

		// more effects than the pools hold at once
		for (int i = 0; i < 31; i++) CityResGenEffectManager.Instance.BirthText(Vector3.zero, "1", Color.white);
		// No assertion follows; these calls only have to run without throwing once more effects
		// are asked for than are pooled.
		for (int i = 0; i < 27; i++) CityResGenEffectManager.Instance.BirthIcon(EBlockType.house, Vector3.zero, 4);
	}

	[Fact]
	public void FailedDropsPutTheBlockBackAndRefundAndUnaffordableCannotBeTaken()
	{
		start();
		// build() brings the game to day 2, so every failed drop below must leave the turn at 2.
		build();
		var block = stock.CurrStockArray[0];
		var before = resources();
		// a taken slot, a closed slot (top-left corner of the board), off the field
		var field = Player.Find("GameField");
		foreach (var to in new[] { under("Slot_2_2"), field + new Vector2(-430f, 430f - 103f), new Vector2(540f, 1700f) })
		{
			Player.Press("StockSlot0");
			Player.Move(to);
			Player.Frame();
			Assert.NotEqual(before, resources());	// paid while held
			Player.Release();
			Player.Wait(1f);
			// The block is back in its own slot, and what was paid while it was held is refunded.
			Assert.Same(block, stock.CurrStockArray[0]);
			Assert.Equal(before, resources());
			Assert.Equal(2, GameVariables.Instance.Turn);
		}
		// With no coin, wood or screw the block cannot be bought, so the drop neither pays nor
		// places; population keeps its value.
		setResources(0, 0, 0);
		place("StockSlot0", "Slot_3_2");
		Player.Wait(1f);
		Assert.Null(board.GetFieldState(3, 2));
		Assert.Same(block, stock.CurrStockArray[0]);
		Assert.Equal(new[] { before[0], 0, 0, 0 }, resources());
	}

	[Fact]
	public void TappingAPairInTheStockRotatesIt()
	{
		start();
		// Picks the first pair in the row; FindIndex returns -1 when the row has none.
		int i = System.Array.FindIndex(stock.CurrStockArray, b => b.Units.Count == 2);
		var pair = stock.CurrStockArray[i];
		// Before rotation the second unit sits more than 10 units above the first. After one tap
		// RotIndex is 1 and the second unit sits to the right of the first.
		Assert.True(pair.Units[1].position.y > pair.Units[0].position.y + 10f);
		Player.Tap("StockSlot" + i);
		Player.Wait(0.5f);
		Assert.Equal(1, pair.RotIndex);
		Assert.True(pair.Units[1].position.x > pair.Units[0].position.x + 10f);
	}

	[Fact]
	public void PressingABuildingPreviewsAndTappingMergesItsLinks()
	{
		start();
		// PutBlockOn takes x, y, type, level and experience, as later Experience checks bear out.
		// Two level-0 houses with one experience point each stand side by side and link.
		board.PutBlockOn(2, 2, EBlockType.house, 0, 1);
		board.PutBlockOn(3, 2, EBlockType.house, 0, 1);
		Player.Wait(0.5f);
		var unit = board.GetFieldState(2, 2);
		var sprite = field(unit, "typeIconImage") as UnityEngine.UI.Image;
		var old_sprite = sprite.sprite;
		Player.Press("Slot_2_2");
		Player.Wait(1.5f);
		// Holding the building previews the people it reaches once merged. screenLine prints
		// newlines as \n, so the last quoted token is the arrow, \n and 3.
		Assert.Equal("↓\\n3", screenLine("Next_people").Split(' ').Last().Trim('"'));
		Player.Release();
		Player.Tap("Slot_2_2");
		Player.Wait(3f);
		Assert.Equal(1, unit.Level);
		// The merge adds the partner's experience, 1 + 1 = 2, which is level 1, and empties the
		// partner's slot.
		Assert.Equal(2, unit.Experience);
		Assert.Null(board.GetFieldState(3, 2));
		Assert.NotSame(old_sprite, sprite.sprite);
		Assert.False(shown("Next_people"));
	}

	[Fact]
	public void PassingTheTargetLevelsTheCityUpWithPromotionAndReward()
	{
		start();
		// A population of 15 is already past the first target of 10, so the day settled by this
		// placement triggers the promotion.
		city.Population = 15;
		int open = board.Slots.Cast<SlotController>().Count(s => s.gameObject.activeSelf);
		place("StockSlot0", "Slot_2_2");
		Player.Wait(4f);
		Assert.True(shown("PromotionPanel"));
		Player.Wait(3f);
		Assert.True(shown("RewardPanel"));
		var before = resources();
		Player.Tap("RewardBox0");
		Player.Wait(4f);
		Assert.False(shown("RewardPanel"));
		Assert.False(shown("PromotionPanel"));
		// The reward box adds 10 in total across the four resources, however it splits them.
		Assert.Equal(10, resources().Sum() - before.Sum());
		Assert.True(board.Slots.Cast<SlotController>().Count(s => s.gameObject.activeSelf) > open);
		Assert.EndsWith("\"Lv. 2\"", screenLine("LevelText"));
		// Level 2 brings day 30 as the deadline and 25 people as the next target.
		Assert.EndsWith("\"Deadline: day 30\"", screenLine("DeadlineText"));
		Assert.EndsWith("\"25\"", screenLine("NextLevelPopulationText"));
	}

	[Fact]
	public void ProceedSuppliesTheStockOncePerDay()
	{
		start();
		var proceed = find<ProceedStockButtonController>();
		var row = stock.CurrStockArray.ToArray();
		Player.Tap("ProceedButton");
		Player.Wait(2f);
		var now = stock.CurrStockArray.ToArray();
		Assert.Equal(row.Skip(1), now.Take(3));
		Assert.DoesNotContain(now[3], row);
		// A second tap on the same day changes nothing. The button then stays disabled until a
		// block is built on a new day.
		Player.Tap("ProceedButton");
		Player.Wait(2f);
		Assert.Equal(now, stock.CurrStockArray);
		Assert.False(proceed.IsClickable());
		build();
		Assert.True(proceed.IsClickable());
	}

	[Fact]
	public void CraneMovesABuildingForItsPrice()
	{
		start();
		var unit = build();
		var before = resources();
		// The crane takes 5 coin, wood and screw as soon as it is tapped, and cancelling returns
		// them.
		Player.Tap("CraneButton");
		Player.Wait(1f);
		Assert.Equal(new[] { before[0], before[1] - 5, before[2] - 5, before[3] - 5 }, resources());
		Player.Tap("ItemCancelButton");
		Player.Wait(1f);
		Assert.Equal(before, resources());
		Player.Tap("CraneButton");
		Player.Wait(1f);
		// The closed top-left corner refuses the building, so it stays at 2,2.
		Player.Drag(Player.Find("Slot_2_2"), Player.Find("GameField") + new Vector2(-430f, 430f - 103f));
		Player.Wait(1f);
		Assert.Same(unit, board.GetFieldState(2, 2));
		Player.Drag(Player.Find("Slot_2_2"), under("Slot_3_3"));
		Player.Wait(1f);
		Assert.Null(board.GetFieldState(2, 2));
		Assert.Same(unit, board.GetFieldState(3, 3));
		Assert.False(shown("Crane"));
		// After the move only the first charge remains, and the next use is priced 7.
		Assert.Equal(new[] { before[0], before[1] - 5, before[2] - 5, before[3] - 5 }, resources());
		Assert.EndsWith("\"7\"", screenLine("CraneButton/Price"));
	}

	[Fact]
	public void DozerDigsABuildingAwayForItsPrice()
	{
		start();
		build();
		var before = resources();
		// Follows the same price and refund rule as the crane; a tap on the building removes it
		// and hides the pickaxe.
		Player.Tap("DozerButton");
		Player.Wait(1f);
		Assert.Equal(new[] { before[0], before[1] - 5, before[2] - 5, before[3] - 5 }, resources());
		Player.Tap("ItemCancelButton");
		Player.Wait(1f);
		Assert.Equal(before, resources());
		Player.Tap("DozerButton");
		Player.Wait(1f);
		Player.Tap("Slot_2_2");
		Player.Wait(2f);
		Assert.Null(board.GetFieldState(2, 2));
		Assert.False(shown("Pickel"));
		Assert.Equal(new[] { before[0], before[1] - 5, before[2] - 5, before[3] - 5 }, resources());
	}

	[Fact]
	public void UndoReturnsToThePreviousDayForDiamondsAndDoublesItsPrice()
	{
		start();
		GameVariables.Instance.AddNumDiamond(100);
		var first = resources();
		build();
		var second = resources();
		// Cancelling the undo dialog leaves the day, the resources and the 100 diamonds untouched.
		Player.Tap("UndoButton");
		Player.Wait(1f);
		Player.Tap("ItemCancelButton");
		Player.Wait(1f);
		Assert.Equal(2, GameVariables.Instance.Turn);
		Assert.Equal(second, resources());
		Assert.Equal(100, GameVariables.Instance.NumDiamond);
		Player.Tap("UndoButton");
		Player.Wait(1f);
		// Executing the undo returns to day 1 with day-1 resources and an empty 2,2. It takes 40
		// of the 100 diamonds and doubles the price to 80.
		Player.Tap("UndoExecButton");
		Player.Wait(2f);
		Assert.Equal(1, GameVariables.Instance.Turn);
		Assert.Equal(first, resources());
		Assert.Null(board.GetFieldState(2, 2));
		Assert.Equal(60, GameVariables.Instance.NumDiamond);
		Assert.EndsWith("\"80\"", screenLine("UndoButton/Price"));
	}

	[Theory]
	[InlineData(EFinishReason.successed, "100,000 people!")]
	[InlineData(EFinishReason.cantBuy, "Out of resources!")]
	[InlineData(EFinishReason.cantDrop, "No room to build!")]
	[InlineData(EFinishReason.overTurn, "Deadline passed!")]
	public void EachFinishReasonEndsTheGameWithItsText(EFinishReason reason, string text)
	{
		start();
		// Each case sets up only its own condition. For cantDrop, three of each resource is below
		// the 5 the dozer costs, so the full board cannot be cleared. For overTurn, day 16 is past
		// the level-1 deadline of day 15.
		switch (reason)
		{
		case EFinishReason.successed:
			city.Population = CityResources.cGoalPopulation;
			break;
		case EFinishReason.cantBuy:
			setResources(0, 0, 0);
			break;
		case EFinishReason.cantDrop:
			setResources(3, 3, 3);
			fillBoard();
			break;
		case EFinishReason.overTurn:
			GameVariables.Instance.SetTurn(16);
			break;
		}
		Player.Frame(2);
		// Asks GameSceneManager for the judgement directly through its context menu, without
		// settling a day.
		Player.ContextMenu("GameSceneManager", "RequestJudgeFinish");
		Player.Wait(0.5f);
		// Confetti is emitting only for the 100,000-people finish.
		Assert.Equal(reason == EFinishReason.successed, find<ConfettiManager>().IsEmitting());
		Player.Wait(1f);
		Assert.Equal(reason, GameSceneManager.Instance.FinishReason);
		Assert.EndsWith("\"" + text + "\"", screenLine("FinishReasonTextEffect"));
	}

	[Fact]
	public void TheSettledDayIsRestoredOnTheNextStart()
	{
		start();
		var unit = build();
		var saved = resources();
		var row = stock.CurrStockArray.Select(units).ToArray();
		// The second start() reloads from the saved state; the day, the resources, the building at
		// 2,2 and the stock contents must all match.
		start();
		Player.Wait(2f);
		Assert.Equal(2, GameVariables.Instance.Turn);
		Assert.Equal(saved, resources());
		Assert.Equal(unit.BlockType, board.GetFieldState(2, 2).BlockType);
		Assert.Equal(row, stock.CurrStockArray.Select(units));
		Assert.EndsWith("\"Day 2\"", screenLine("TurnText"));
	}
}
